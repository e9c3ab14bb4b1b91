using System.Collections.Generic;
using DraveRix.MiniJSON;

namespace DraveRix
{
	/// <summary>
	/// A scene as the scene server describes it to the device: its patterns (a metaio data set,
	/// one resource a pattern whose first file is the image) and the project shown on them.
	/// </summary>
	public class ARDeviceSceneConfig
	{
		public string Id;
		public string Title;
		public ResourceGroup DataSet = new ResourceGroup();
		public SPPProject Project = new SPPProject();

		/// <summary>
		/// Every key is required; a missing one throws.
		/// </summary>
		public void Parse(Dictionary<string, object> dict)
		{
			this.Id = dict["id"] as string;
			this.Title = dict["title"] as string;
			this.DataSet.Parse(dict["dataset"] as Dictionary<string, object>);
			this.Project.Parse(dict["project"] as Dictionary<string, object>);
		}

		public void Parse(string json)
		{
			Parse(Json.Deserialize(json) as Dictionary<string, object>);
		}
	}
}
