/*
 * Polls a cloud visual search service for the image in front of the camera and turns each hit into
 * a pattern plus SPP config that other code can track. RequestCloudSearch starts a per-frame
 * coroutine that counts searchTimer down and sends a request each time it drops below zero, but
 * only once the SDK ready event has set isSDKReady. Results come back through the callback
 * manager. Each successful hit starts a second coroutine that writes the returned image to disk if
 * needed, caches the pattern by id and raises VisualSearchResultEvent. The component registers
 * itself as Instance in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using metaio;

namespace DraveRix{
	
	/// <summary>
	/// Cloud target manager. Visual search for cloud target image.
	/// </summary>
	public class CloudTargetManager : MonoBehaviour, ICloudTargetManagerInterface{
		/// <summary>
		/// Pairs a tracking pattern with the SPP config parsed from the same search result, so
		/// repeated hits for one id reuse both.
		/// </summary>
		private class CloudPatternConfigInfo{
			public MetaioPattern Pattern;
			public SPPConfig SppConfig;
		}
		
		/// <summary>
		/// Payload of VisualSearchResultEvent; receivers cast the EventArgs to this type to read
		/// the pattern and config.
		/// </summary>
		public class FoundCloudTargetEventArgs : System.EventArgs{
			public MetaioPattern Pattern;
			public SPPConfig SppConfig;
		}
		
		public event System.EventHandler VisualSearchResultEvent;

		private static CloudTargetManager s_Instance;

		private string dataBaseId = "VeldeTorMaster"; // default value is VeldeTorMaster;
		private string visualSearchServer = "cvs.junaio.com/vs";

		/// <summary>
		/// Seconds between requests while searching; OnCloudSearching reloads searchTimer with it
		/// after each send.
		/// </summary>
		public float SearchInterval = 3.0f;					// search interval unit is second

		private bool isSDKReady = false;
		private bool isCloudSearchOn = false;
		/// <summary>
		/// Counts down to the next request; any negative value makes the next polling frame send at
		/// once.
		/// </summary>
		private float searchTimer = 0;

		/// <summary>
		/// Cache keyed by pattern id; this class only ever adds entries, so the first result for an
		/// id fixes its pattern and config.
		/// </summary>
		private Dictionary<string, CloudPatternConfigInfo> patternIdInfoDic = new Dictionary<string, CloudPatternConfigInfo>();

		#region public
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static CloudTargetManager Instance{
			get{
				// Returns null, with an optional error log, when no component has run Awake yet.
				if(s_Instance == null && Config.EnableDebugError()){
					Debug.LogError("Can't found CloudTargetManager.");
				}
				
				return s_Instance;
			}
		}
		/// <summary>
		/// Requests the cloud search.
		/// </summary>
		public void RequestCloudSearch(bool immediately){
			// -1 makes the first frame of the polling loop send a request; otherwise the timer
			// keeps whatever remained from before.
			if(immediately)
				searchTimer = -1;
			isCloudSearchOn = true;
			// Stopping every coroutine prevents two polling loops from running, and it also ends
			// any result handler still waiting on an image write.
			StopAllCoroutines();
			StartCoroutine(OnCloudSearching());
		}
		
		/// <summary>
		/// Stops the cloud search.
		/// </summary>
		public void StopCloudSearch(){
			isCloudSearchOn = false;
			// Resetting the timer means a later RequestCloudSearch(false) still sends on its first
			// frame.
			searchTimer = -1;
			StopAllCoroutines();
		}
		#endregion
		
		#region system
		private void Awake(){
			s_Instance = this;
		}
		
		private void Start(){
			MetaioCallbackManager.Instance.SDKReadyEvent += MetaioSDKReadyEventHandler;
			MetaioCallbackManager.Instance.VisualSearchResultEvent += VisualSearchResultEventHandler;
		}
		#endregion
		
		#region event handler
		private void MetaioSDKReadyEventHandler(System.Object sender, System.EventArgs args){
			isSDKReady = true;
		}
		#endregion
		
		#region private
		private void VisualSearchResultEventHandler(System.Object sender, System.EventArgs args){
			// Results that arrive after StopCloudSearch are dropped.
			if(!isCloudSearchOn){
				return;
			}
			
			MetaioCallbackManager.VisualSearchResultEventArgs retArgs = args as MetaioCallbackManager.VisualSearchResultEventArgs;
			// Only successful searches that found a target go on; failures and misses leave the
			// polling loop to try again at the next interval.
			if(retArgs.IsSuccessed && retArgs.IsFound){
				StartCoroutine(OnHandleVisualSearchResult(retArgs));
			}			
		}
		
		private void SendSearchRequest(){
			// Before the SDK is ready the request is skipped, yet the polling loop still reloads
			// the timer, so the next try comes one SearchInterval later.
			if(!isSDKReady){
				if(Config.EnableDebugError()){
					Debug.LogError("Launch CVS request before sdk is ready");
				}
				return;
			}

			// query the cloud recognition server with the current camera image using the CVS API and the provided filter
			metaio.MetaioSDKUnity.requestVisualSearch(dataBaseId, 1, visualSearchServer);
		}
		
		private IEnumerator OnCloudSearching(){
			while(true){
				searchTimer -= Time.deltaTime;
				// Example: with SearchInterval 3 the timer falls below zero roughly every three
				// seconds of frame time, giving one request per three seconds.
				if(searchTimer < 0){
					SendSearchRequest();
					searchTimer = SearchInterval;
				}
				// Yielding 0 resumes the loop on the next frame, so the countdown advances once
				// per frame by that frame's deltaTime.
				yield return 0;
			}
		}
		
		private IEnumerator OnHandleVisualSearchResult(MetaioCallbackManager.VisualSearchResultEventArgs args){
			MetaioCloudPattern pattern = MetaioFeatureBasedTrackingConfig.GetPatternFromCloudTrackingConfig(args.TrackingConfig);			
			if(pattern != null){
				if(Config.EnableDebugLog()){
					Debug.Log(string.Format("Receive cloud search result -- Tracking Config : {0}   MetaData : {1}", args.TrackingConfig.Length, args.MetaData.Length));
				}
				
				// The image is written only when no file exists at the pattern's path; a file kept
				// from an earlier hit is reused as is.
				if(LocalFileManager.Instance.CheckFileState(pattern.Path) == FileState.NotExist){
					System.DateTime startTime = System.DateTime.Now;
					
					// save cloud pattern image
					BitmapWriter bmpWriter = new BitmapWriter();
					bmpWriter.Save(pattern.ImageBase64, pattern.WidthPX, pattern.HeightPX, pattern.Path);
					// The coroutine checks IsWriting once per frame until the write ends, so the
					// main thread is not blocked while the bitmap is saved.
					while(bmpWriter.IsWriting){
						// waiting save process complete
						yield return 0;
					}
					
					if(bmpWriter.IsSaveSuccessed){
						if(Config.EnableDebugLog()){
							// DateTime ticks are 100 ns, so multiplying by 0.0001 gives
							// milliseconds: 25000 ticks log as 2.5ms.
							Debug.Log(string.Format("Save cloud target image : {0}  Cost time : {1}ms", pattern.Id, (System.DateTime.Now - startTime).Ticks * 0.0001f));
						}
					}				
					else{
						if(Config.EnableDebugError()){
							Debug.LogError(string.Format("Save cloud target image fail : {0}", pattern.Id));
						}
					}
				}
				
				// Checked again so that a failed write stops here and no event is raised for an
				// image that is not on disk.
				if(LocalFileManager.Instance.CheckFileState(pattern.Path) == FileState.Exist){					
					// build arscene manager needed pattern info and spp config info
					MetaioPattern resultPattern = null;
					SPPConfig resultSppConfig = null;
					
					if(!patternIdInfoDic.ContainsKey(pattern.Id)){
						// A new id gets a pattern sized from the returned image's pixel width and
						// height, with fixed Size and Thresh values.
						resultPattern = new MetaioPattern(){
							Id = pattern.Id, Path = pattern.Path, Size = 100, Thresh = 0.6f, Width = pattern.WidthPX, Height = pattern.HeightPX
						};
						resultSppConfig = SPPConfig.Parse(args.MetaData);
						
						patternIdInfoDic.Add(pattern.Id, new CloudPatternConfigInfo(){Pattern = resultPattern, SppConfig = resultSppConfig});
					}
					else{
						// A known id reuses the cached pattern and config, ignoring the metadata
						// of this result.
						resultPattern = patternIdInfoDic[pattern.Id].Pattern;
						resultSppConfig = patternIdInfoDic[pattern.Id].SppConfig;
					}

					// Raised only when a listener is attached.
					if(VisualSearchResultEvent != null){
						VisualSearchResultEvent(this, new FoundCloudTargetEventArgs(){Pattern = resultPattern, SppConfig = resultSppConfig});
					}
				}
			}
			else{
				if(Config.EnableDebugError()){
					Debug.LogError("No valid image in CVS response");
				}
				// An unusable response makes the next polling frame send a new request instead of
				// waiting a full interval.
				searchTimer = -1;
			}
		}
		#endregion
	}
}
