using UnityEngine;
using System.Collections.Generic;

namespace DraveRix{
	
	/// <summary>
	/// Base of every event sent on an event bus.
	/// </summary>
	public class EventBusArgs : System.EventArgs{
	}
	
	/// <summary>
	/// An AR event for the UI, with its argument (an url, a list of strings...).
	/// </summary>
	public class UIAREventArgs : EventBusArgs{
		public UIAREvent Event;
		public object Args;
	}
	
	/// <summary>
	/// The native side shows a message by its number, so the numbers must not change.
	/// </summary>
	public enum UIMessage{
		SceneLoadFail = 1,
		SceneConfigInvalid = 2,
	}
	
	public class UIMessageEventArgs : EventBusArgs{
		public UIMessage Msg;
	}
	
	/// <summary>
	/// Event buses. Listeners are called in the order they registered, and the first one that
	/// returns true ends the delivery.
	/// </summary>
	public class EventCentral{
		public delegate bool EventBusListener(EventBusArgs args);
		
		/// <summary>
		/// The bus between the AR scene and the UI.
		/// </summary>
		public static readonly EventCentral UI = new EventCentral();
		
		private List<EventBusListener> listeners = new List<EventBusListener>();
		
		public void Register(EventBusListener listener){
			if(!listeners.Contains(listener)){
				listeners.Add(listener);
			}
		}
		
		public void Unregister(EventBusListener listener){
			listeners.Remove(listener);
		}
		
		public void Send(EventBusArgs args){
			// A listener of a destroyed behaviour is dropped, as it can no longer answer.
			listeners.RemoveAll(listener => listener.Target is Object && (listener.Target as Object) == null);
			
			foreach(EventBusListener listener in listeners.ToArray()){
				if(listener(args)){
					return;
				}
			}
		}
	}
}
