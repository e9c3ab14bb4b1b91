/*
 * Holds the size description of a tracked target and converts it to and from a JSON object whose
 * values are all strings. Parse fills the seven fields from seven keys, ToDict writes the same
 * seven keys back, and the string overloads wrap both with the MiniJSON decoder and encoder, so a
 * ToJson result can be read back by Parse(string).
 */
using System.Collections.Generic;
using System.Globalization;
using DraveRix.MiniJSON;

namespace DraveRix
{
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
			// A missing key throws, but a value that is not a string is turned into null by the
			// cast without any error, unlike the numeric fields below.
			this.Type = dict["type"] as string;
			// Each key must be present and hold a parseable string; a missing key or a null value
			// throws. Numbers are read and written with a dot, whatever the device's culture.
			this.Width = float.Parse(dict["width"] as string, CultureInfo.InvariantCulture);
			this.Height = float.Parse(dict["height"] as string, CultureInfo.InvariantCulture);
			this.Length = float.Parse(dict["length"] as string, CultureInfo.InvariantCulture);
			this.TopDiameter = float.Parse(dict["topDiameter"] as string, CultureInfo.InvariantCulture);
			this.SideLength = float.Parse(dict["sideLength"] as string, CultureInfo.InvariantCulture);
			this.BottomDiameter = float.Parse(dict["bottomDiameter"] as string, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// If the JSON text is not an object at its top level, the cast yields null and the
		/// dictionary overload then throws on its first key lookup.
		/// </summary>
		public void Parse(string json)
		{
			Dictionary<string, object> ARTrackableInfoDict = Json.Deserialize(json) as Dictionary<string, object>;
			Parse(ARTrackableInfoDict);
		}

		/// <summary>
		/// Numbers are written as invariant-culture strings, so a Width of 1.5 becomes "1.5" even
		/// on a device whose culture would write "1,5", which lets Parse read it back.
		/// </summary>
		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> ARTrackableInfoDict = new Dictionary<string, object>();

			ARTrackableInfoDict.Add("type", this.Type);
			ARTrackableInfoDict.Add("width", this.Width.ToString(CultureInfo.InvariantCulture));
			ARTrackableInfoDict.Add("height", this.Height.ToString(CultureInfo.InvariantCulture));
			ARTrackableInfoDict.Add("length", this.Length.ToString(CultureInfo.InvariantCulture));
			ARTrackableInfoDict.Add("topDiameter", this.TopDiameter.ToString(CultureInfo.InvariantCulture));
			ARTrackableInfoDict.Add("sideLength", this.SideLength.ToString(CultureInfo.InvariantCulture));
			ARTrackableInfoDict.Add("bottomDiameter", this.BottomDiameter.ToString(CultureInfo.InvariantCulture));

			return ARTrackableInfoDict;
		}

		public string ToJson()
		{
			return Json.Serialize(this.ToDict());
		}
	}
}
