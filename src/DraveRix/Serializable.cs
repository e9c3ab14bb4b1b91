/*
 * Abstract base for types that read themselves from a JSON dictionary. Subclasses must implement
 * Parse(dict), while the string overload, ToDict (which returns an empty dictionary by default)
 * and ToJson are shared and may be overridden.
 */
using System;
using System.Collections.Generic;
using DraveRix.MiniJSON;

namespace DraveRix
{
	public abstract class Serializable
	{
		protected Serializable() {}

		public abstract void Parse(Dictionary<string, object> dict);

		public virtual void Parse(string json)
		{
			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			Parse (dict);
		}

		public virtual Dictionary<string, object> ToDict ()
		{
			var dict = new Dictionary<string, object> ();
			return dict;
		}

		public virtual string ToJson()
		{
			return Json.Serialize(this.ToDict());
		}
	}
}
