using System.Collections.Generic;

namespace DraveRix
{
	/// <summary>
	/// Full screen setting of a video node, stored in JSON as a numeric string.
	/// </summary>
	public class SPPFullScreenInfo
	{
		public int Enable;

		public void Parse(Dictionary<string, object> dict)
		{
			this.Enable = int.Parse(dict["enable"] as string);
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("enable", this.Enable.ToString());
			return dict;
		}
	}
}
