using UnityEngine;
using System.Collections.Generic;
using System;

namespace DraveRix
{
	/// <summary>
	/// Definition of the video player.
	/// <example>
	/// <para>How to use:</para>
	/// <code>
	/// VideoPlayer player = gameObject.GetComponent&lt;VideoPlayer&gt;();
	/// player.Load("test.mp4");
	/// <c>[...]</c>
	/// player.AutoScale(screenWidth, screenHeight);
	/// player.Play();
	/// <c>[...]</c>
	/// player.Pause();
	/// <c>[...]</c>
	/// player.Stop();
	/// <c>[...]</c>
	/// player.Unload();
	/// </code>
	/// </example> 
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class VideoPlayer : MonoBehaviour
	{
		/// <summary>
		/// The load state of video player.
		/// </summary>
		private  LoadState curLoadState = LoadState.Unknown;
		/// <summary>
		/// Polls the native player while loading, so a read can complete the load when the Prepared
		/// callback has not arrived yet; reading this property can therefore fire VideoReadyEvent
		/// and start autoplay.
		/// </summary>
		public  LoadState CurLoadState
		{
			get
			{
				if(curLoadState == LoadState.Loading)
				{
					// Returns 0 if the Java call throws, because the helper swallows the error and
					// yields default(int).
					int state = CallJavaClassStatic<int>("getPlayerState", playerId);
					if(state == (int)NativeStateChange.Prepared)
					{
						OnVideoReady();
					}
				}
				return curLoadState;
			}
			private set
			{
				curLoadState = value;
			}
		}
		public  PlayState CurPlayState { get; private set; }
		public  ScaleMode VideoScaleMode { get; set; }
		public  int TransparentType { get; set; }
		public  bool IsAutoPlay { get; set;}
		public  bool IsLoop { get; set; }
		public  bool IsAutoScale { get; private set; }
		public  int TargetWidth { get; set; }
		public  int TargetHeight { get; set; }
		
		private float playerVolume = 1f;
		
		public float Volume { get{ return playerVolume; }
			set{
				playerVolume = value;
				SetVolume(playerVolume);
			}}
		
		private string loadingVideoUrl;
		private string curVideoUrl;

		private string playerId;

		/// <summary>
		/// Called when the object is instantiated.
		/// </summary>
		void Awake()
		{	
			CurLoadState = LoadState.Unknown;
			CurPlayState = PlayState.Unknown;

			TargetWidth = -1;
			TargetHeight = -1;

			VideoScaleMode = ScaleMode.DontScale;
			
			IsAutoPlay = false;
			IsLoop = false;
			IsAutoScale = false;
		}

		//   ***   ***   player static management   ***   ***   //
		private static Dictionary<string, VideoPlayer> allPlayerDic = new Dictionary<string, VideoPlayer>();

		/// <summary>
		/// The id starts from the current millisecond (0 to 999) and steps by 1000 until free; for
		/// example, 437 taken gives 1437.
		/// </summary>
		private static string GenerateUniqueId()
		{
			int baseId = System.DateTime.Now.Millisecond;
			while(allPlayerDic.ContainsKey("[VeldeTor_Player]--#" + baseId))
			{
				baseId+=1000;
			}
			return "[VeldeTor_Player]--#" + baseId;
		}

		/// <summary>
		/// Register the player.
		/// </summary>
		/// <param name="player">Player.</param>
		public static String RegisterPlayer(VideoPlayer player)
		{
			string uniqueId = GenerateUniqueId();
			// The GameObject name doubles as the registry key and as the target object for native
			// callbacks, so renaming the object breaks UnregisterPlayer and state-change delivery.
			player.gameObject.name = uniqueId;
			// Dictionary.Add throws on a duplicate key; GenerateUniqueId only checks this
			// dictionary.
			allPlayerDic.Add(uniqueId, player);
			return uniqueId;
		}

		/// <summary>
		/// Unregisters the player.
		/// </summary>
		/// <param name="player">Player.</param>
		public static void UnregisterPlayer(VideoPlayer player)
		{
			if(allPlayerDic.ContainsKey(player.gameObject.name))
			{
				allPlayerDic.Remove(player.gameObject.name);
			}
		}

		/// <summary>
		/// Pauses the video preview.
		/// <remarks> On Android devices, double-click home button brings up the recent list. </remarks>
		/// </summary>
		public static void PausePreview()
		{
			// Pauses only native playback; CurPlayState stays Playing so that ResumePreview can
			// restart the same players.
			foreach(VideoPlayer player in allPlayerDic.Values)
			{
				player.OnPausePreview();
			}
		}

		/// <summary>
		/// Resumes the video preview.
		/// </summary>
		public static void ResumePreview()
		{
			foreach(VideoPlayer player in allPlayerDic.Values)
			{
				player.OnResumePreview();
			}
		}
		
		//   ***   ***   player native callback   ***   ***   //

		/// <summary>
		/// On video player state change.
		/// </summary>
		void OnStateChange(string statesStr)
		{
			string[] splittedStr = statesStr.Split(',');
			NativeStateChange oldState = (NativeStateChange)(int.Parse(splittedStr[0]));
			NativeStateChange newState = (NativeStateChange)(int.Parse(splittedStr[1]));

			if(Config.EnableDebugLog())
				Debug.Log(string.Format("[Unity] Video player state change : {0}  Old state : {1}  New state : {2}", 
                                         playerId, oldState.ToString(), newState.ToString()));

			switch(newState)
			{
			case NativeStateChange.Init:
				break;
			case NativeStateChange.Prepared:
				// Guards against a second ready transition when polling in CurLoadState has
				// already handled Prepared.
				if(curLoadState == LoadState.Loading)
				{
					OnVideoReady();
				}
				break;
			case NativeStateChange.Started:
				break;
			case NativeStateChange.Completed:
				// Completion is acted on only while Playing, so a completion that arrives after
				// Pause or Stop is ignored.
				if(CurPlayState == PlayState.Playing)
				{
					if(IsLoop)
					{
						Play(0);
					}
					else
					{
						CurPlayState = PlayState.StopAtEnd;
						// Rewinds without playing so the next Play resumes from the start; the
						// reach-end event still fires below.
						Seek(0);
					}

					if(VideoReachEndEvent != null)
					{
                        VideoReachEndEvent(this, null);
					}
				}
				break;
			case NativeStateChange.Released:
				break;
			case NativeStateChange.Error:
				// An error after a successful load leaves the load state unchanged.
				if(CurLoadState == LoadState.Loading)
				{
					CurLoadState = LoadState.LoadError;
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Writes the backing field directly rather than CurLoadState, because the getter itself
		/// calls this method.
		/// </summary>
		private void OnVideoReady()
		{
			curLoadState = LoadState.LoadSuccess;
			CurPlayState = PlayState.Stop;
			
			curVideoUrl = loadingVideoUrl;
			
			// The volume set before loading is held in playerVolume and is only pushed to the
			// native side now, since SetVolume is a no-op until LoadSuccess.
			SetVolume(Volume);

			if(IsAutoPlay)
			{
				Play(-1);
			}

			if(Config.EnableDebugLog())
				Debug.Log("[Unity] Video player prepared : " + playerId);

			if(VideoReadyEvent != null)
			{
                VideoReadyEvent(this, null);
			}
		}

		/// <summary>
		/// Stores the target size and retries in Update until scaling succeeds, because the video
		/// dimensions are unknown until the video is ready.
		/// </summary>
		public void AutoScale(int targetWidth, int targetHeight)
		{
			TargetWidth = targetWidth;
			TargetHeight = targetHeight;
			IsAutoScale = !AutoScale();
		}

		void Start()
		{
		}

		void Update()
		{
			if(CurLoadState == LoadState.LoadSuccess && CurPlayState == PlayState.Playing)
			{
				// Each frame asks the native side to refresh the texture, but only while playing.
				CallJavaClassStatic("updateFrame", playerId);
			}

			if(IsAutoScale)
			{
				IsAutoScale = !AutoScale();
			}
		}
		
		void OnRenderObject()
		{
		}

		/// <summary>
		/// Restarts native playback if the object was disabled while playing; the play state is
		/// kept for this.
		/// </summary>
		void OnEnable()
		{
			if(CurLoadState == LoadState.LoadSuccess && CurPlayState == PlayState.Playing)
			{
				CallJavaClassStatic("startPlayer", playerId);
                
                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] {0} : OnEnable", playerId));
			}
		}

		void OnDisable()
		{
			if(CurLoadState == LoadState.LoadSuccess && CurPlayState == PlayState.Playing)
			{
				CallJavaClassStatic("pausePlayer", playerId);
                
                if (Config.EnableDebugLog())     
                    Debug.Log(string.Format("[Unity] {0} : OnDisable", playerId));
			}
		}

		void OnDestroy()
		{
            Unload();
		}

		void OnApplicationPause(bool pause)
		{
			// Pause is sent whenever loaded, but resume only restarts playback that was Playing,
			// so a paused or stopped video stays put.
			if(CurLoadState == LoadState.LoadSuccess)
			{
                if (pause)
                {
                    CallJavaClassStatic("pausePlayer", playerId);
                }
                else
                {
                    if(CurPlayState == PlayState.Playing)
			        {
				        CallJavaClassStatic("startPlayer", playerId);
			        }
                }
			}
		}
        
        void OnApplicationQuit()
        {
            Unload();
        }

        /// <summary>
        /// Call java class with android jni.
        /// </summary>
        /// <param name="method">Method.</param>
        /// <param name="args">Arguments.</param>
		private void CallJavaClassStatic(string method, params object[] args)
		{
			const string playerPgName = "cn.easyar.videodecode.unity.NativePlayerPlugin";
			try
			{
				using (var VideoPlayerClass = new AndroidJavaClass(playerPgName))
				{
					VideoPlayerClass.CallStatic(method, args);
				}
			}
			catch(Exception e)
			{
				if(Config.EnableDebugError())
					Debug.LogError("[Unity] CallJavaClassStatic Error : " + e.ToString());
			}
		}

		/// <summary>
		/// Returns default(T) (0 for int and float) on failure, which callers cannot tell apart
		/// from a real zero.
		/// </summary>
		private T CallJavaClassStatic<T>(string method, params object[] args)
		{
			const string playerPgName = "cn.easyar.videodecode.unity.NativePlayerPlugin";
			T result = default(T);
			try
			{
				using (var VideoPlayerClass = new AndroidJavaClass(playerPgName))
				{
					result = VideoPlayerClass.CallStatic<T>(method, args);
				}
			}
			catch(Exception e)
			{
				if(Config.EnableDebugError())
					Debug.LogError("[Unity] CallJavaClassStatic Error : " + e.ToString());
			}
			return result;
		}

        /// <summary>
        /// Loads the video with specific url.
        /// </summary>
        /// <returns><c>true</c>, if success, <c>false</c> otherwise.</returns>
        /// <param name="videoPath">Video path.</param>
		public bool Load(string videoPath)
		{
			if(Config.EnableDebugLog())
				Debug.Log("[Unity] Load video : " + videoPath);

			switch(CurLoadState)
			{
			case LoadState.Unknown:
				PreparePlayer(videoPath);
				return true;
			case LoadState.Loading:
                if (Config.EnableDebugError())
                    Debug.LogError(string.Format("[Unity] Video is loading {0} : {1}", playerId, loadingVideoUrl));
				break;
			case LoadState.LoadError:
			case LoadState.LoadSuccess:
				// The previous video is released first so that its native player is not leaked.
				Unload();
				PreparePlayer(videoPath);
				return true;
			default:
				break;
			}
			return false;
		}
		
		Texture2D videoTex;

		private void PreparePlayer(string videoPath)
		{
			// Registers under a fresh id on every prepare, which also renames the GameObject.
			playerId = VideoPlayer.RegisterPlayer(this);
			this.gameObject.name = playerId;
			
			if(Config.EnableDebugLog())
				Debug.Log(string.Format("[Unity] Prepare video player : {0}\nVideo path : {1}", playerId, videoPath));
			
			CurLoadState = LoadState.Loading;

			// A zero-size texture only supplies a native texture id for the decoder to draw into.
			videoTex = new Texture2D(0, 0, TextureFormat.RGB565, false);
			videoTex.filterMode = FilterMode.Bilinear;
			videoTex.wrapMode = TextureWrapMode.Clamp;

			this.renderer.material.mainTexture = videoTex;

			loadingVideoUrl = videoPath;

			// playerId is passed twice, as the native player key and as the callback object name,
			// together with the callback method name.
			CallJavaClassStatic("preparePlayer", playerId, videoPath, videoTex.GetNativeTextureID(), playerId, "OnStateChange");
		}

		/// <summary>
		/// Unload this video player.
		/// <remarks>There's no native callback to the script. </remarks>
		/// </summary>
		public bool Unload()
		{
            // A player still loading, or one that failed, is released too.
            VideoPlayer.UnregisterPlayer(this);
           
			if(curLoadState != LoadState.Unknown)
			{
				CurLoadState = LoadState.Unknown;
				CurPlayState = PlayState.Unknown;

				CallJavaClassStatic("releasePlayer", playerId);
				Destroy(videoTex);

                if (Config.EnableDebugLog())
                    Debug.Log("[Unity] Unload video with player : " + playerId);

				return true;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't unload video before it's ready.");
            }

			return false;
		}

		/// <summary>
		/// Returns false, so Update keeps retrying, until both the target size and the video size
		/// are positive.
		/// </summary>
		private bool AutoScale()
		{
			if(TargetWidth <= 0 || TargetHeight <= 0)
				return false;

			// A nonzero TransparentType halves the width, as though half of each frame were used
			// for transparency; 1280 wide becomes 640.
			float rawWidth = TransparentType == 0 ? GetRawVideoWidth() : GetRawVideoWidth() * 0.5f;
			float rawHeight = GetRawVideoHeight();

			if(rawWidth <= 0 || rawHeight <= 0)
				return false;

			float scaleX = 0;
			float scaleZ = 0;
			switch(VideoScaleMode)
			{
			case ScaleMode.DontScale:
				scaleX = 0.1f;
				scaleZ = rawHeight / rawWidth * 0.1f;
				// A negative texture scale with offset 1 flips the image on both axes to match the
				// plane's UV orientation.
				renderer.material.mainTextureScale = new Vector2(-1f, -1f);
				renderer.material.mainTextureOffset = new Vector2(1f, 1f);
				break;
			case ScaleMode.ScaleFit:
				// The target is wider than the video: fit to height. For example, target 1920x1080
				// and video 4:3 give scaleZ=0.05625 and scaleX=0.075.
				if(((float)TargetWidth / TargetHeight) >= (rawWidth / rawHeight))
				{
					scaleZ = (float)TargetHeight / TargetWidth  * 0.1f;
					scaleX = rawWidth / rawHeight * scaleZ ;
				}
				else
				{
					scaleX = 0.1f;
					scaleZ = rawHeight / rawWidth * 0.1f;
				}
				renderer.material.mainTextureScale = new Vector2(-1f, -1f);
				renderer.material.mainTextureOffset = new Vector2(1f, 1f);
				break;
			case ScaleMode.ScaleFill:
				scaleX = 0.1f;
				scaleZ = (float)TargetHeight / TargetWidth * 0.1f;
				if(((float)TargetWidth / TargetHeight) >= (rawWidth / rawHeight))
				{
					// Crops vertically: target 16:9 against 4:3 video gives fillY=0.5625/0.75=0.75
					// and offsetY=0.125, showing the middle 75% of the height.
					float fillY = ((float)TargetHeight / TargetWidth) / (rawHeight / rawWidth);
					float offsetY = (1 - fillY) * 0.5f;
					renderer.material.mainTextureScale = new Vector2(-1f, -fillY);
					renderer.material.mainTextureOffset = new Vector2(1f, fillY + offsetY);
				}
				else
				{
					float fillX = ((float)TargetWidth / TargetHeight) / (rawWidth / rawHeight);
					float offsetX = (1 - fillX) * 0.5f;
					renderer.material.mainTextureScale = new Vector2(-fillX, -1f);
					renderer.material.mainTextureOffset = new Vector2(fillX + offsetX, 1f);
				}
				break;
			case ScaleMode.WidthFit:
				scaleX = 0.1f;
				scaleZ = rawHeight / rawWidth * 0.1f;
				renderer.material.mainTextureScale = new Vector2(-1f, -1f);
				renderer.material.mainTextureOffset = new Vector2(1f, 1f);
				break;
			case ScaleMode.HeightFit:
				scaleZ = (float)TargetHeight / TargetWidth * 0.1f;
				scaleX = rawWidth / rawHeight * scaleZ ;
				renderer.material.mainTextureScale = new Vector2(-1f, -1f);
				renderer.material.mainTextureOffset = new Vector2(1f, 1f);
				break;
			default:
				break;
			}
			// The Y scale is 0 because the plane's height axis is Z; the 0.1 base matches a unit
			// plane scaled to 1.
			transform.localScale = new Vector3(scaleX, 0, scaleZ);

			if(Config.EnableDebugLog())
				Debug.Log(string.Format("[Unity] Scale video plane : {0}\nTarget width : {1}  Target height : {2}  Video demension : {3}x{4}", playerId, TargetWidth, TargetHeight, rawWidth, rawHeight));

			return true;
		}

		/// <summary>
		/// Play this video player with specific position.
		/// </summary>
		/// <returns><c>true</c>, if play was successful, <c>false</c> otherwise.</returns>
		/// <param name="seekTo">Seek to(-1: don't seek).</param>
		public bool Play(int seekTo = -1)
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
				// Negative values mean no seek; 0 rewinds.
				if(seekTo >= 0)
				{
					CallJavaClassStatic("seekPlayerTo", playerId, seekTo);
				}
				
				CallJavaClassStatic("startPlayer", playerId);
				CurPlayState = PlayState.Playing;

				if(Config.EnableDebugLog())
					Debug.Log(string.Format("[Unity] {0} : Play", playerId));

				return true;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't play video before it's ready : " + playerId);
            }

			return false;
		}

		/// <summary>
		/// Pause this video playback.
		/// </summary>
		/// <returns><c>true</c>, if pause was successful, <c>false</c> otherwise.</returns>
		public bool Pause()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
				CallJavaClassStatic("pausePlayer", playerId);
				CurPlayState = PlayState.Pause;

				if(Config.EnableDebugLog())
					Debug.Log(string.Format("[Unity] {0} : Pause", playerId));

				return true;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't pause video before it's ready : " + playerId);
            }

			return false;
		}

		/// <summary>
		/// Stop this video playback.
		/// </summary>
		/// <returns><c>true</c>, if stop was successful, <c>false</c> otherwise.</returns>
		public bool Stop()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
				// Stop means pause and then rewind, since the native plugin is given no stop call.
				CallJavaClassStatic("pausePlayer", playerId);
				CallJavaClassStatic("seekPlayerTo", playerId, 0);
				CurPlayState = PlayState.Stop;
                
                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] {0} : Stop", playerId));
            
				return true;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't stop video before it's ready : " + playerId);
            }

			return false;
		}

        /// <summary>
        /// Seek the specific position.
        /// <remarks>This function is asynchronous. </remarks>
        /// </summary>
		public bool Seek(int position)
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
				CallJavaClassStatic("seekPlayerTo", playerId, position);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] {0} : Seek to {1}", playerId, position));

				return true;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't seek before it's ready : " + playerId);
            }

			return false;
		}

		/// <summary>
		/// Get the current position.
		/// </summary>
		/// <returns>The current position, -1 if failed.</returns>
		public int GetCurPosition()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
                int curPosition = CallJavaClassStatic<int>("getCurrentPositionOfPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Get {0} video current position : {1}", playerId, curPosition));

				return curPosition;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't get position before it's ready : " + playerId);
            }

			return -1;
		}

        /// <summary>
		/// Get the raw video's width.
		/// </summary>
		/// <returns>The raw video width, -1 if failed.</returns>
		public int GetRawVideoWidth()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
                int rawVideoWidth = CallJavaClassStatic<int>("getVideoWidthForPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Get {0} video width : {1}", playerId, rawVideoWidth));

				return rawVideoWidth;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't get width before it's ready : " + playerId);
            }

			return -1;
		}

        /// <summary>
		/// Get the raw video's height.
		/// </summary>
		/// <returns>The raw video height, -1 if failed</returns>
		public int GetRawVideoHeight()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
                int rawVideoHeight = CallJavaClassStatic<int>("getVideoHeightForPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Get {0} video height : {1}", playerId, rawVideoHeight));

				return rawVideoHeight;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't get height before it's ready : " + playerId);
            }

			return -1;
		}

		/// <summary>
		/// Get the raw video's length.
		/// </summary>
		/// <returns>The raw video length, -1 if failed.</returns>
		public int GetRawVideoLength()
		{
			if(CurLoadState == LoadState.LoadSuccess)
			{
                int rawVideoLength = CallJavaClassStatic<int>("getDurationOfPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Get {0} video length : {1}", playerId, rawVideoLength));

				return rawVideoLength;
			}
            else
            {
                if (Config.EnableDebugError())
                    Debug.LogError("[Unity] Can't get length before it's ready : " + playerId);
            }

			return -1;
		}

		/// <summary>
		/// Get the volume with range from 0 to 1.
		/// </summary>
		/// <returns>The volume, -1 if failed.</returns>
        public float GetVolume()
        {
            if (CurLoadState == LoadState.LoadSuccess)
            {
                float curVolume = CallJavaClassStatic<float>("getVolumeForPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Get {0} volume : {1}", playerId, curVolume));

                return curVolume;
            }
            return -1f;
        }

		/// <summary>
		/// Set the volume with range from 0 to 1.
		/// </summary>       
		/// <returns><c>true</c>, if volume was set successfully, <c>false</c> otherwise.</returns>
		/// <param name="volume">Volume.</param>
        public bool SetVolume(float volume)
        {
            if (CurLoadState == LoadState.LoadSuccess)
            {

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] Set {0} volume : {1}", playerId, volume));
    
				CallJavaClassStatic("setVolumeForPlayer", playerId, volume);
                return true;
            }
            return false;
        }

		/// <summary>
		/// Raises the pause preview event.
		/// </summary>
		public void OnPausePreview()
		{
			if(CurLoadState == LoadState.LoadSuccess && CurPlayState == PlayState.Playing)
			{
				CallJavaClassStatic("pausePlayer", playerId);
                
                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] {0} : OnPausePreviwe", playerId));
			}
		}

		/// <summary>
		/// Raises the resume preview event.
		/// </summary>
		public void OnResumePreview()
		{
			if(CurLoadState == LoadState.LoadSuccess && CurPlayState == PlayState.Playing)
			{
				CallJavaClassStatic("startPlayer", playerId);

                if (Config.EnableDebugLog())
                    Debug.Log(string.Format("[Unity] {0} : OnResumePreviwe", playerId));
			}
		}

		#region Public events

        /// <summary>
        /// Occurs when the video is ready.
        /// </summary>
        public event EventHandler VideoReadyEvent;

        /// <summary>
        /// Occurs when the video play reaches the end.
        /// </summary>
        public event EventHandler VideoReachEndEvent;

        #endregion

        #region Public utility definition

        /// <summary>
        /// Video scale mode (Apply with AutoScale function)
        /// </summary>
        public enum ScaleMode
        {
            /// <summary>
            /// Keep the target's size, and don't scale for video.
            /// </summary>
            DontScale,

            /// <summary>
            /// Scale for video to fit target's size. No scale lost, but maybe leave some empty space.
            /// </summary>
            ScaleFit,

            /// <summary>
            /// Scale for video to cover target's size with the fill way.
            /// </summary>
            ScaleFill,

            /// <summary>
            /// Make the video's width fit to target's width.
            /// </summary>
            WidthFit,

            /// <summary>
            /// Make the video's height fit to target's height.
            /// </summary>
            HeightFit,
        }

        /// <summary>
        /// Video player's load state.
        /// </summary>
		public enum LoadState
		{
			Unknown,
			Loading,
			LoadError,
			LoadSuccess,
		}

        /// <summary>
        /// Video player's play state.
        /// </summary>
		public enum PlayState
		{
			Unknown,
			Stop,
			StopAtEnd,
			Pause,
			Playing,
		}

        /// <summary>
        /// State that Native calls back.
        /// </summary>
		public enum NativeStateChange
		{
			Init,
			Prepared, 
			Started,
			Completed,
			Released,
			Error,
		}
		#endregion
	}
}
