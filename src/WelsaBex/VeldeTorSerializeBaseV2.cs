using System.Collections.Generic;
using UnityEngine;

namespace WelsaBex
{
	/// <summary>
	/// Base of the content components: keeps their saved variables (as strings) and saved
	/// components by key. SaveFields starts a new save, ReadFields reads one back; a key never
	/// saved reads as null.
	/// </summary>
	public class VeldeTorSerializeBaseV2 : MonoBehaviour
	{
		private Dictionary<string, string> m_SerializeVariables = new Dictionary<string, string> ();
		private Dictionary<string, Component> m_SerializeComponents = new Dictionary<string, Component> ();

		public virtual void SaveFields ()
		{
			m_SerializeVariables.Clear ();
			m_SerializeComponents.Clear ();
		}

		public virtual void ReadFields ()
		{
		}

		protected void AddSerializeVariable (string key, object value)
		{
			m_SerializeVariables [key] = value == null ? null : value.ToString ();
		}

		protected string GetSerializeVariable (string key)
		{
			string value;
			m_SerializeVariables.TryGetValue (key, out value);
			return value;
		}

		protected void AddSerializeComponent (string key, Component component)
		{
			m_SerializeComponents [key] = component;
		}

		protected Component GetSerializeComponent (string key)
		{
			Component component;
			m_SerializeComponents.TryGetValue (key, out component);
			return component;
		}
	}
}
