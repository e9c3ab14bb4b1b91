/*
 * Extends the node model with video playback settings and a group of resources, and chooses which
 * video resource to play. GetOptimalVideoResInfo asks OptimalVideoResPicker for a key and looks it
 * up in ResGroup. Only if that lookup gives null does it fall back to JustPickAVideo, which
 * returns the first Video-typed entry whose key is not "origin". Parse and ToDict run the base
 * versions first, then read or add the video keys, all of which Parse requires.
 */
using System;
using System.Collections.Generic;
using DraveRix.MiniJSON;


namespace DraveRix
{
	public class SPPVideo : SPPNode
	{
		public int AutoPlay;
		public int AutoScale;
		public int LoopCount;
        public SPPFullScreenInfo FullScreenInfo = new SPPFullScreenInfo();
		public SPPTransparentInfo TransparentInfo = new SPPTransparentInfo();
		public ResourceGroup ResGroup = new ResourceGroup();

		public SPPVideo(){}

		public ResourceInfo GetOptimalVideoResInfo()
		{
			// High / Low
			string optimalVideoKey = OptimalVideoResPicker.LowOrHigh();
			ResourceInfo info = this.ResGroup.GetResourceInfo(optimalVideoKey);
			if (info != null)
				return info;


			// Pick just-any-video
			return JustPickAVideo();
		}

		/// <summary>
		/// The order in which keys are tried is the order GetAllResourceKeys returns them. The
		/// method gives null when no key other than "origin" holds a Video entry.
		/// </summary>
		ResourceInfo JustPickAVideo()
		{
			// skip the "origin" key, pick any other video
			foreach (string key in ResGroup.GetAllResourceKeys())
			{
				if(key == "origin") {
					continue;
				}
				var info = this.ResGroup.GetResourceInfo(key);
				if (info.Type == ResourceType.Video)
					return info;
			}

			return null;
		}


		// serializable
		public override void Parse(Dictionary<string, object> dict)
		{
			base.Parse(dict);

			// Unlike the project's optional settings, these keys have no defaults: a missing key
			// or a non-numeric value throws.
			this.AutoScale = int.Parse(dict["autoScale"] as string);
			this.AutoPlay = int.Parse(dict["autoPlay"] as string);
			this.LoopCount = int.Parse(dict["loopCount"] as string);
            this.FullScreenInfo.Parse(dict["fullScreenInfo"] as Dictionary<string, object>);
			this.TransparentInfo.Parse(dict["transparentInfo"] as Dictionary<string, object>);
			this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
		}

		// serializable
		public override void Parse(string json)
		{
			// The base parses the JSON and then calls the virtual Parse(dict), which runs this
			// class's override.
			base.Parse(json);
		}

		// serializable
		public override Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> sppVideoDict = base.ToDict();
			sppVideoDict.Add("autoPlay", this.AutoPlay.ToString());
			sppVideoDict.Add("autoScale", this.AutoScale.ToString());
			sppVideoDict.Add("loopCount", this.LoopCount.ToString());
            sppVideoDict.Add("fullScreenInfo", FullScreenInfo.ToDict());
			sppVideoDict.Add("transparentInfo", TransparentInfo.ToDict());
			sppVideoDict.Add("resourceGroup", this.ResGroup.ToDict());
			return sppVideoDict;
		}

		// serializable
		public override string ToJson()
		{
			return base.ToJson();
		}
	}
}
