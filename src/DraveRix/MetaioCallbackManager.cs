using UnityEngine;
using System.Collections;

using metaio;

namespace DraveRix{

	/// <summary>
	/// Receives the metaio SDK callbacks and hands them on as events.
	/// </summary>
	public class MetaioCallbackManager : MonoBehaviour, IMetaioSDKCallback{

		/// <summary>
		/// A visual search answer. TrackingConfig holds the found cloud pattern and MetaData its
		/// scene config JSON when IsSuccessed and IsFound are both true.
		/// </summary>
		public class VisualSearchResultEventArgs : System.EventArgs{
			public bool IsSuccessed;
			public bool IsFound;
			public string TrackingConfig;
			public string MetaData;
		}

		/// <summary>
		/// CosId is the id that MetaioFeatureBasedTrackingConfig.AddPattern gave the pattern;
		/// IsTracking is true when it is found and false when it is lost.
		/// </summary>
		public class TrackingEventArgs : System.EventArgs{
			public int CosId;
			public bool IsTracking;
		}

		private static MetaioCallbackManager s_Instance;

		public event System.EventHandler SDKReadyEvent;
		public event System.EventHandler TrackingEvent;
		public event System.EventHandler VisualSearchResultEvent;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static MetaioCallbackManager Instance{
			get{
				if(s_Instance == null && Config.EnableDebugError()){
					Debug.LogError("Can't found MetaioCallbackManager");
				}

				return s_Instance;
			}
		}

		#region system
		private void Awake(){
			s_Instance = this;
			MetaioSDKUnity.registerCallback(this);
		}
		#endregion

		#region metaio SDK callback
		public void onSDKReady(){
			if(Config.EnableDebugLog()){
				Debug.Log("Metaio SDK ready");
			}

			if(SDKReadyEvent != null){
				SDKReadyEvent(this, System.EventArgs.Empty);
			}
		}

		public void onTrackingEvent(int cosID, bool isTracking){
			if(Config.EnableDebugLog()){
				Debug.Log(string.Format("Metaio tracking {0} : {1}", isTracking ? "found" : "lost", cosID));
			}

			if(TrackingEvent != null){
				TrackingEvent(this, new TrackingEventArgs(){CosId = cosID, IsTracking = isTracking});
			}
		}

		public void onVisualSearchResult(bool isSuccessed, bool isFound, string trackingConfig, string metaData){
			if(VisualSearchResultEvent != null){
				VisualSearchResultEvent(this, new VisualSearchResultEventArgs(){
					IsSuccessed = isSuccessed, IsFound = isFound, TrackingConfig = trackingConfig, MetaData = metaData
				});
			}
		}
		#endregion
	}
}
