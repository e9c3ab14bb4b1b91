/*
 * Holds a named group of ResourceInfo entries keyed by string. It is filled from a dictionary or
 * MiniJSON text and written back in the same shape, with each entry nested through its own ToDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DraveRix{
public class ResourceGroup : ITransferableInfoInterface
{
     public ResourceType Type;
     public string Id;
     public string Name;
     public string TimeStamp;

     /// <summary>
     /// Private and filled only by Parse; readers go through GetResourceInfo or GetAllResourceKeys.
     /// </summary>
     Dictionary<string, ResourceInfo> resources = new Dictionary<string, ResourceInfo>();

     public ResourceInfo GetResourceInfo(string key)
     {
     // A missing key yields null instead of an exception, so callers must check the result.
     if(this.resources.ContainsKey(key))
     {
     return resources[key];
     }
     return null;
     }

     public ICollection GetAllResourceKeys()
     {
     // Returns the dictionary's live key collection, not a copy.
     return this.resources.Keys;
     }

     public void Parse(Dictionary<string, object> dict)
     {
     this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
     this.Id = dict["id"] as string;
     // Without a name, the type's name and the id are joined, so a type named X with id "12" gives
     // "X12".
     this.Name = dict.ContainsKey("name") ? dict["name"] as string : this.Type.ToString() + this.Id;
     this.TimeStamp = dict["timestamp"] as string;
     Dictionary<string, object> resources = dict["resources"] as Dictionary<string, object>;
     foreach(string key in resources.Keys)
     {
     ResourceInfo info = new ResourceInfo();
     info.Parse(resources[key] as Dictionary<string, object>);
     // Parse adds to entries already held, so parsing again with a repeated key throws from
     // Dictionary.Add.
     this.resources.Add(key, info);
     }
     }

     public void Parse(string json)
     {
     Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string,object>;
     this.Parse(dict);
     }

     public Dictionary<string, object> ToDict()
     {
     Dictionary<string,object> dict = new Dictionary<string,object>();
     dict.Add("type", ResourceTypeHelper.TypeToString(Type, true));
     dict.Add("id", Id);
     dict.Add("name", Name);
     dict.Add("timestamp", this.TimeStamp);
     Dictionary<string,object> jsonResources = new Dictionary<string, object>();
     if(this.resources != null)
     {
     foreach(string key in this.resources.Keys)
     {
     jsonResources.Add(key, this.resources[key].ToDict());
     }
     }
     dict.Add("resources", jsonResources);
     return dict;
     }

     public string ToJson()
     {
     return MiniJSON.Json.Serialize(this.ToDict());
     }
}
}
