/*
 * Describes one resource: its identity, a list of remote files, optional free text and an untyped
 * config value. It converts to and from dictionaries and MiniJSON text, and file entries are
 * parsed and written through RemoteFileInfo.
 */
using System;
using System.Collections.Generic;

namespace DraveRix{
public class ResourceInfo : ITransferableInfoInterface
{
     public ResourceType Type;
     public string Id;
     public string Name;
     public string TimeStamp;

     public List<RemoteFileInfo> Files = new List<RemoteFileInfo>();
     public string Text;

     public object Config;

     /// <summary>
     /// Sums the int Size of every file as a float; files of 100 and 250 give 350, and an empty
     /// list gives 0.
     /// </summary>
     public float GetTotalSize()
     {
     float totalSize = 0;
     foreach (RemoteFileInfo info in this.Files)
     {
     totalSize += info.Size;        
     }
     return totalSize;
     }

     public void Parse(Dictionary<string, object> dict)
     {
     this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
     this.Id = dict["id"] as string;
     this.Name = dict.ContainsKey("name") ? dict["name"] as string : this.Type.ToString() + this.Id;
     this.TimeStamp = dict["timestamp"] as string;

     if(dict.ContainsKey("config"))
     {
     // Config is kept as the raw deserialized object and written back unchanged by ToDict.
     this.Config = dict["config"];
     }

     if (dict.ContainsKey("files"))
     {
     // Parsed files are appended to Files, so a second Parse keeps the earlier entries.
     List<object> files = dict["files"] as List<object>;
     foreach (object info in files)
     {
     RemoteFileInfo file = new RemoteFileInfo();
     file.Parse(info as Dictionary<string, object>);
     this.Files.Add(file);
     }
     }
     if (dict.ContainsKey("text"))
     {
     // ToString turns a non-string value, such as a number, into its text form.
     this.Text = dict["text"].ToString();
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

     // Files starts as an empty list, so "files" is always written, possibly empty, unless the
     // field was set to null.
     if(this.Files != null)
     {
     List<object> jsonFiles = new List<object>();
     foreach (RemoteFileInfo file in this.Files)
     {
     jsonFiles.Add(file.ToDict());
     }
     dict.Add("files", jsonFiles);
     }

     if(this.Config != null)
     {
     dict.Add("config", this.Config);
     }

     if (this.Text != null)
     {
     dict.Add("text", this.Text);
     }

     return dict;
     }

     public string ToJson()
     {
     return MiniJSON.Json.Serialize(this.ToDict());
     }
}
}
