using System.Collections.Generic;

namespace DraveRix
{
	/// <summary>
	/// Transparency of a video node: the type that VideoPlayer.TransparentType takes, 0 for an
	/// opaque video. Stored in JSON as a numeric string.
	/// </summary>
	public class SPPTransparentInfo
	{
		public int Type;

		public void Parse(Dictionary<string, object> dict)
		{
			this.Type = int.Parse(dict["type"] as string);
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("type", this.Type.ToString());
			return dict;
		}
	}
}
