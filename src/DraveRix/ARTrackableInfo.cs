using System.Collections.Generic;
using DraveRix.MiniJSON;

namespace DraveRix
{
	/// <summary>
	/// Tracked-target dimensions; every number is stored in JSON as a string, not as a JSON number.
	/// </summary>
	public class ARTrackableInfo
	{
		public string Type;
		public float Width;
		public float Height;
		public float Length;
		public float TopDiameter;
		public float SideLength;
		public float BottomDiameter;

		public ARTrackableInfo() {}

		public void Parse(Dictionary<string, object> dict)
		{
			this.Type = dict["type"] as string;
			// Each key must be present and hold a parseable string; a missing key or a null value
			// throws, and parsing uses the current culture.
			this.Width = float.Parse(dict["width"] as string);
			this.Height = float.Parse(dict["height"] as string);
			this.Length = float.Parse(dict["length"] as string);
			this.TopDiameter = float.Parse(dict["topDiameter"] as string);
			this.SideLength = float.Parse(dict["sideLength"] as string);
			this.BottomDiameter = float.Parse(dict["bottomDiameter"] as string);
		}

		public void Parse(string json)
		{
			Dictionary<string, object> ARTrackableInfoDict = Json.Deserialize(json) as Dictionary<string, object>;
			Parse(ARTrackableInfoDict);
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> ARTrackableInfoDict = new Dictionary<string, object>();

			ARTrackableInfoDict.Add("type", this.Type);
			// ToString uses the current culture too, so a comma-decimal locale writes "1,5", which
			// only parses back under the same locale.
			ARTrackableInfoDict.Add("width", this.Width.ToString());
			ARTrackableInfoDict.Add("height", this.Height.ToString());
			ARTrackableInfoDict.Add("length", this.Length.ToString());
			ARTrackableInfoDict.Add("topDiameter", this.TopDiameter.ToString());
			ARTrackableInfoDict.Add("sideLength", this.SideLength.ToString());
			ARTrackableInfoDict.Add("bottomDiameter", this.BottomDiameter.ToString());

			return ARTrackableInfoDict;
		}

		public string ToJson()
		{
			return Json.Serialize(this.ToDict());
		}
	}
}
