using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace DraveRix{

	/// <summary>
	/// Builds a feature based tracking configuration for the metaio SDK: one coordinate system (COS)
	/// a pattern, numbered from 1 in the order the patterns are added.
	/// </summary>
	public class MetaioFeatureBasedTrackingConfig{
		private List<MetaioPattern> patternList = new List<MetaioPattern>();

		/// <summary>
		/// Adds the pattern and returns its COS id.
		/// </summary>
		public int AddPattern(MetaioPattern pattern){
			patternList.Add(pattern);
			return patternList.Count;
		}

		public string ToXml(){
			XElement root = new XElement("TrackingConfiguration", new XAttribute("type", "FeatureBased"));
			for(int i = 0; i < patternList.Count; i++){
				MetaioPattern pattern = patternList[i];
				root.Add(new XElement("Pattern",
					new XAttribute("cos", i + 1), new XAttribute("id", pattern.Id), new XAttribute("path", pattern.Path),
					new XAttribute("size", pattern.Size), new XAttribute("thresh", pattern.Thresh),
					new XAttribute("width", pattern.Width), new XAttribute("height", pattern.Height)));
			}
			return root.ToString();
		}

		/// <summary>
		/// Reads the pattern of a visual search's tracking configuration; its image is kept as
		/// persistentDataPath/ID.bmp. Null when the configuration holds no pattern image.
		/// </summary>
		public static MetaioCloudPattern GetPatternFromCloudTrackingConfig(string trackingConfig){
			try{
				XElement pattern = XDocument.Parse(trackingConfig).Root.Element("Pattern");
				if(pattern == null || string.IsNullOrEmpty(pattern.Value)){
					return null;
				}

				string id = (string)pattern.Attribute("id");
				return new MetaioCloudPattern(){
					Id = id, Path = System.IO.Path.Combine(Application.persistentDataPath, id + ".bmp"), ImageBase64 = pattern.Value,
					WidthPX = (int)pattern.Attribute("width"), HeightPX = (int)pattern.Attribute("height")
				};
			}
			catch(XmlException){
				return null;
			}
		}
	}
}
