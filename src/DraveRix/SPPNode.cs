/*
 * Models one node of a tree of placed resources and converts it to and from nested JSON
 * dictionaries. Create picks a subclass from a resource type, and Parse fills the shared fields
 * and then builds each child through Create before calling that child's own Parse. ToDict walks
 * the same tree back into dictionaries. Subclasses override Parse and ToDict, call the base
 * version first and add their own keys, so the virtual string overloads reach the subclass code.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using DraveRix.MiniJSON;
using UnityEngine;

namespace DraveRix
{
	public class SPPNode : ITransferableInfoInterface
	{
		public ResourceType Type;
		public string Id;
		public string Name;
		public string TimeStamp;
		public string Priority;
		public Vector3 Position;
		public Vector3 Rotation;
		public Vector3 Scale;
		public List<SPPNode> SubNodes = new List<SPPNode>();

		public SPPNode() { }

		/// <summary>
		/// Gives an SPPVideo for Video, an SPPAssetBundle for AssetBundle, and null for any other
		/// type.
		/// </summary>
		public static SPPNode Create(ResourceType type)
		{
			SPPNode node = null;
			switch (type)
			{
				case ResourceType.Video:
					node = new SPPVideo();
					break;
				case ResourceType.AssetBundle:
					node = new SPPAssetBundle();
					break;
				default:
					break;
			}
			return node;
		}

		/// <summary>
		/// The type, id, name, timestamp, position, rotation and scale keys are required: the
		/// dictionary indexer throws KeyNotFoundException for any that is missing.
		/// </summary>
		public virtual void Parse(Dictionary<string, object> dict)
		{
			// 1 sppnode attributes
			this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
			this.Id = dict["id"] as string;
			this.Name = dict["name"] as string;
			this.TimeStamp = dict["timestamp"] as string;
			this.Position = Utils.ListToVector3(dict["position"] as IList);
			this.Rotation = Utils.ListToVector3(dict["rotation"] as IList);
			this.Scale = Utils.ListToVector3(dict["scale"] as IList);

			// 2 sppnode.subNodes
			List<object> subNodes = null;
			// The indexer throws when "subNodes" is absent, so the catch leaves subNodes null and
			// the loop below is skipped. A warning is logged only when Config enables debug
			// warnings.
			try {
				subNodes = dict["subNodes"] as List<object>;
			} catch {
				if (Config.EnableDebugWarning()) {
					Debug.LogWarning("Node doesn't have subNodes key/value");
				}
			}
			if (subNodes != null)
			{
				// Children are appended in list order to SubNodes, which Parse never clears, so a
				// second Parse on the same node keeps the earlier children as well.
				foreach (var item in subNodes)
				{
					// Each child is built from its own "type" value, as SPPChapter builds its nodes.
					SPPNode subNode = SPPNode.Create(ResourceTypeHelper.StringToType((item as Dictionary<string, object>)["type"] as string));
					subNode.Parse(item as Dictionary<string, object>);
					this.SubNodes.Add(subNode);
				}
			}
		}


		/// <summary>
		/// Parse(dict) is virtual, so on a subclass instance this call runs the subclass override
		/// and reads its extra keys too.
		/// </summary>
		public virtual void Parse(string json)
		{
			Dictionary<string, object> sppNodeDict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			Parse(sppNodeDict);
		}

		/// <summary>
		/// "subNodes" is always written, as an empty list when there are no children, even though
		/// Parse accepts its absence.
		/// </summary>
		public virtual Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> sppNodeDict = new Dictionary<string, object>();

			// fill 1 sppnode attributes
			sppNodeDict.Add("type", ResourceTypeHelper.TypeToString(this.Type, true));
			sppNodeDict.Add("id", this.Id);
			sppNodeDict.Add("name", this.Name);
			sppNodeDict.Add("timestamp", this.TimeStamp);
			sppNodeDict.Add("position", Utils.Vector3ToList(this.Position));
			sppNodeDict.Add("rotation", Utils.Vector3ToList(this.Rotation));
			sppNodeDict.Add("scale", Utils.Vector3ToList(this.Scale));

			// fill 2 sppnode.subNodes
			List<Dictionary<string, object>> subNodes = new List<Dictionary<string, object>>();
			if (this.SubNodes != null)
			{
				foreach (var item in this.SubNodes)
				{
					subNodes.Add(item.ToDict());
				}
			}
			sppNodeDict.Add("subNodes", subNodes);

			return sppNodeDict;
		}

		/// <summary>
		/// ToDict is virtual, so a subclass's extra keys are included in the JSON.
		/// </summary>
		public virtual string ToJson()
		{
			return Json.Serialize(this.ToDict());
		}
	}
}
