using System.Collections.Generic;

namespace DraveRix
{
	/// <summary>
	/// Config info read from and written to a JSON dictionary.
	/// </summary>
	public interface ITransferableInfoInterface
	{
		void Parse(Dictionary<string, object> dict);
		void Parse(string json);
		Dictionary<string, object> ToDict();
		string ToJson();
	}
}
