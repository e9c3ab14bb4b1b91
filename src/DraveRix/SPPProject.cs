/*
 * Holds a project's settings, its trackable description and its chapters, and converts them to and
 * from a JSON dictionary. Parse reads the required settings, gives optional settings defaults when
 * their keys are absent, tolerates a missing or broken trackableInfo, and then builds one
 * SPPChapter for each entry of the required chapters list. ToDict writes every key back, optional
 * ones and the interaction block included, so a project that is parsed and then written always
 * carries the full set of keys. Integer settings travel as decimal strings, not as JSON numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using DraveRix.MiniJSON;

namespace DraveRix
{
	public class SPPProject
	{
		public string Id;
		public string Name;
		public string TimeStamp;
		public int TargetLostDisplay;
		public int MarkerOrientation;
		public int ExtendedTracking;
		public int PoseFilter;
		public int QRCodeGenEnable;
		public int CustomUiEnable;

		public int AssetBundleCenterOnScreenEnable;

		public int MarkerScreenProportionType;
		public float MarkerScreenProportionValue;

		public int InteractionDraggable;
		public int InteractionScalable;
		public int InteractionRotatable;
		/// <summary>
		/// Created up front so it is never null, even when the trackableInfo block fails to parse.
		/// </summary>
		public ARTrackableInfo TrackableInfo = new ARTrackableInfo();

		public List<SPPChapter> Chapters = new List<SPPChapter>();

		public SPPProject() { }

		public void Parse(Dictionary<string, object> dict)
		{
			// 1 sppproject attributes
			this.Id = dict["id"] as string;
			this.Name = dict["name"] as string;
			this.TimeStamp = dict["timestamp"] as string;
			// These five settings are required: a missing key throws, and a value that is null or
			// not a whole number makes int.Parse throw.
			this.TargetLostDisplay = int.Parse(dict["targetLostDisplay"] as string);
			this.MarkerOrientation = int.Parse(dict["markerOrientation"] as string);
			this.ExtendedTracking = int.Parse(dict["extendedTracking"] as string);
			this.PoseFilter = int.Parse(dict["poseFilter"] as string);
			this.QRCodeGenEnable = int.Parse(dict["qrCodeGenEnable"] as string);
			// Optional: an absent key gives 0, but a key that is present must still hold a
			// parseable string.
			this.CustomUiEnable = dict.ContainsKey("customUiEnable") ? int.Parse(dict["customUiEnable"] as string) : 0;
			this.AssetBundleCenterOnScreenEnable = dict.ContainsKey("assetBundleCenterOnScreenEnable") ? int.Parse(dict["assetBundleCenterOnScreenEnable"] as string) : 0;

			// When both keys are absent the type is 1 and the value is 1.0. The value is read with
			// invariant culture, so "0.8" parses the same on every device.
			this.MarkerScreenProportionType = dict.ContainsKey("markerScreenProportionType") ? int.Parse(dict["markerScreenProportionType"] as string) : 1;
			this.MarkerScreenProportionValue = dict.ContainsKey("markerScreenProportionValue") ? float.Parse(dict["markerScreenProportionValue"] as string, CultureInfo.InvariantCulture) : 1f;

			// An absent interaction block enables all three interactions. A present block must
			// contain all three keys, or the lookup throws.
			if (dict.ContainsKey("interaction"))
			{
				Dictionary<string, object> interactionDict = dict["interaction"] as Dictionary<string, object>;
				this.InteractionDraggable = int.Parse(interactionDict["draggable"] as string);
				this.InteractionScalable = int.Parse(interactionDict["scalable"] as string);
				this.InteractionRotatable = int.Parse(interactionDict["rotatable"] as string);
			}
			else
			{
				this.InteractionDraggable = 1;
				this.InteractionScalable = 1;
				this.InteractionRotatable = 1;
			}

			// 2 sppproject.trackableInfo
			try {
				// The catch takes any failure inside ARTrackableInfo.Parse, such as a missing key,
				// a null block or a bad number. Fields assigned before the failure keep their new
				// values, and the rest keep their previous ones.
				TrackableInfo.Parse(dict["trackableInfo"] as Dictionary<string, object>);
			} catch {
				if (Config.EnableDebugWarning()) {
					UnityEngine.Debug.LogWarning("TrackableInfo is missing");
				}
			}

			// 3 sppproject.chapters
			List<object> chaptersList = dict["chapters"] as List<object>;
			// Each element is cast to a dictionary by the typed loop variable, so a non-object
			// entry throws InvalidCastException. Chapters are appended in order and the list is
			// not cleared first.
			foreach (Dictionary<string, object> item in chaptersList)
			{
				SPPChapter chapter = new SPPChapter();
				chapter.Parse(item);
				this.Chapters.Add(chapter);
			}
		}

		public void Parse(string json)
		{
			Dictionary<string, object> sppProjectDict = Json.Deserialize(json) as Dictionary<string, object>;
			Parse(sppProjectDict);
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> sppProjectDict = new Dictionary<string, object>();

			// fill 1 sppproject attributes
			sppProjectDict.Add("id", this.Id);
			sppProjectDict.Add("name", this.Name);
			sppProjectDict.Add("timestamp", this.TimeStamp);
			sppProjectDict.Add("targetLostDisplay", this.TargetLostDisplay.ToString());
			sppProjectDict.Add("markerOrientation", this.MarkerOrientation.ToString());
			sppProjectDict.Add("extendedTracking", this.ExtendedTracking.ToString());
			sppProjectDict.Add("poseFilter", this.PoseFilter.ToString());
			sppProjectDict.Add("qrCodeGenEnable", this.QRCodeGenEnable.ToString());
			sppProjectDict.Add("customUiEnable", this.CustomUiEnable.ToString());
			sppProjectDict.Add("assetBundleCenterOnScreenEnable", this.AssetBundleCenterOnScreenEnable.ToString());

			sppProjectDict.Add("markerScreenProportionType", this.MarkerScreenProportionType.ToString());
			// Written with a dot, whatever the device's culture, as Parse reads it.
			sppProjectDict.Add("markerScreenProportionValue", this.MarkerScreenProportionValue.ToString(CultureInfo.InvariantCulture));

			// Always written as a nested object with three string values, the shape that Parse's
			// interaction branch expects.
			Dictionary<string, object> interactionDict = new Dictionary<string, object>();
			interactionDict.Add("draggable", this.InteractionDraggable.ToString());
			interactionDict.Add("scalable", this.InteractionScalable.ToString());
			interactionDict.Add("rotatable", this.InteractionRotatable.ToString());
			sppProjectDict.Add("interaction", interactionDict);

			// fill 2 sppproject.trackableInfo
			sppProjectDict.Add("trackableInfo", TrackableInfo.ToDict());

			// fill 3 sppproject.chapters
			List<Dictionary<string, object>> chaptersList = new List<Dictionary<string, object>>();
			// Chapters are written in list order, so parsing the result rebuilds them in the same
			// order.
			foreach (var item in this.Chapters)
			{
				Dictionary<string, object> chapterDict = item.ToDict();
				chaptersList.Add(chapterDict);
			}
			sppProjectDict.Add("chapters", chaptersList);

			return sppProjectDict;
		}

		public string ToJson()
		{
			return Json.Serialize(this.ToDict());
		}
	}
}
