/*
 * Adds extension methods that encode a Hashtable or a string dictionary into JSON text, and decode
 * JSON text into an ArrayList or a Hashtable, through the WelsaBex MiniJSON class.
 */
using System.Collections;
using System.Collections.Generic;
using WelsaBex;

namespace WelsaBex
{
	/// <summary>
	/// Shortcuts over the WelsaBex MiniJSON encoder and decoder.
	/// </summary>
	public static class MiniJsonExtensions
	{
		public static string toJson( this Hashtable obj )
		{
			return MiniJSON.jsonEncode( obj );
		}


		public static string toJson( this Dictionary<string, string> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}


		/// <summary>
		/// The cast gives null when the decoded top-level value is not an array, for example when
		/// the text holds an object.
		/// </summary>
		public static ArrayList arrayListFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as ArrayList;
		}


		public static Hashtable hashtableFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as Hashtable;
		}
	}
}
