/*
 * Converts one remote file's metadata to and from a string-keyed dictionary and MiniJSON text.
 * ToJson goes through ToDict, and Parse(string) goes through Parse(dictionary), so the two
 * dictionary methods fix the wire keys.
 */
using System;
using System.Collections.Generic;

namespace DraveRix{
public class RemoteFileInfo : ITransferableInfoInterface
{
     public ResourceType Type;
     public string Id;
     public string FileName;
     public int Size;
     public string Md5;
     public string Hash;
     public string Url;
     public string TimeStamp;

     public Dictionary<string, object> ToDict()
     {
          Dictionary<string,object> dict = new Dictionary<string,object>();
          dict.Add("type", ResourceTypeHelper.TypeToString(this.Type, true));
          dict.Add("id", this.Id);
          dict.Add("fileName", this.FileName);
          // Size is written as a string, so 1024 becomes "1024", because Parse reads it back with
          // int.Parse on a string.
          dict.Add("size", this.Size.ToString());
          dict.Add("md5", this.Md5);
          dict.Add("hash", this.Hash);
          dict.Add("url", this.Url);
          dict.Add("timestamp", this.TimeStamp);
          return dict;
     }

     public string ToJson()
     {
          Dictionary<string, object> dict = this.ToDict();
          return MiniJSON.Json.Serialize(dict);
     }

     public void Parse(Dictionary<string, object> dict)
     {
          this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
          this.Id = dict["id"] as string;
          this.FileName = dict["fileName"] as string;
          this.Size = int.Parse(dict["size"] as string);
          // Only md5 and hash may be absent, and they fall back to empty strings; any other
          // missing key makes the indexer throw KeyNotFoundException.
          this.Md5 = dict.ContainsKey("md5") ? dict["md5"] as string : string.Empty;
          this.Hash = dict.ContainsKey("hash") ? dict["hash"] as string : string.Empty;
          this.Url = dict["url"] as string;
          this.TimeStamp = dict["timestamp"] as string;
     }

     public void Parse(string json)
     {
          Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string,object>;
          this.Parse(dict);
     }
}
}
