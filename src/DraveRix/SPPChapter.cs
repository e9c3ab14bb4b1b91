/*
 * Reads a chapter's id, name, timestamp and list of nodes, building each node through
 * SPPNode.Create from its "type" value before the node parses itself. ToDict writes the same shape
 * back.
 */
using System.Collections.Generic;

namespace DraveRix{
public class SPPChapter {
     public string Id;
     public string Name;
     public string TimeStamp;
     public List<SPPNode> Nodes = new List<SPPNode>();

     public void Parse(Dictionary<string, object> dict)
     {
     this.Id = dict["id"] as string;
     this.Name = dict["name"] as string;
     this.TimeStamp = dict["timestamp"] as string;
     List<object> nodes = dict["nodes"] as List<object>;
     // The "nodes" key must exist, but a value that is not a list yields null and leaves Nodes
     // empty.
     if(nodes != null)
     {
     foreach (object info in nodes)
     {
     Dictionary<string, object> nodeInfo = info as Dictionary<string, object>;
     ResourceType type = ResourceTypeHelper.StringToType(nodeInfo["type"] as string);
     SPPNode node = SPPNode.Create(type);
     node.Parse(info as Dictionary<string, object>);
     this.Nodes.Add(node);
     }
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
     dict.Add("id", Id);
     dict.Add("name", Name);
     dict.Add("timestamp", this.TimeStamp);
     List<object> jsonNodes = new List<object>();
     foreach (SPPNode node in this.Nodes)
     {
     // Each node's own ToDict is used, so subclasses such as SPPAssetBundle add their extra keys.
     jsonNodes.Add(node.ToDict());
     }
     dict.Add("nodes", jsonNodes);
     return dict;
     }

     public string ToJson()
     {
     return MiniJSON.Json.Serialize(this.ToDict());
     }
}
}
