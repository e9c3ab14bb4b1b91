using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DraveRix{
	
	/// <summary>
	/// Loads the AR scenes by id from the scene server, hands their patterns to the tracker, and
	/// builds and shows a scene's content when one of its patterns is tracked.
	/// </summary>
	public class ARSceneManager : MonoBehaviour{
		/// <summary>
		/// The invitation scenes opened last are kept in prefs, so the next start loads them again.
		/// </summary>
		private const string Scene_Cache_Key = "ARSceneCache";
		private const int Max_Cache_Scene_Number = 10;
		
		public string AppVersion { get; set; }
		
		private RestrictedCache sceneCache;
		
		private Dictionary<string, SceneInfo> sceneInfoDic = new Dictionary<string, SceneInfo>();
		private Dictionary<string, string> patternSceneDic = new Dictionary<string, string>();		// pattern id -> scene id
		private Dictionary<int, string> cosIdSceneDic = new Dictionary<int, string>();
		private Dictionary<string, SPPProjectBehaviour> sceneContentDic = new Dictionary<string, SPPProjectBehaviour>();
		
		private SPPProjectBehaviour shownContent;
		
		#region public
		/// <summary>
		/// Loads the device scene. A scene loaded from the cache reports no error to the UI, and only
		/// a Local scene the user opened is cached.
		/// </summary>
		public void LoadDeviceScene(string sceneId, PatternType type, bool showImmediately, bool fromCache){
			StartCoroutine(OnLoadDeviceScene(sceneId, type, showImmediately, fromCache));
		}
		
		/// <summary>
		/// Loads every cached scene as Local.
		/// </summary>
		public void LoadCacheDeviceScene(){
			foreach(string sceneId in sceneCache.ReadFromCache()){
				LoadDeviceScene(sceneId, PatternType.Local, false, true);
			}
		}
		
		/// <summary>
		/// Hides the shown content.
		/// </summary>
		public void DismissARContent(){
			if(shownContent != null){
				shownContent.Show(false);
				shownContent = null;
			}
		}
		
		/// <summary>
		/// Puts the shown content's nodes back to their config transforms.
		/// </summary>
		public void ResetARContent(){
			if(shownContent != null){
				foreach(SPPChapterBehaviour chapter in shownContent.Chapters){
					chapter.ResetNodes();
				}
			}
		}
		
		public void PausePreview(){
			VideoPlayer.PausePreview();
		}
		
		public void ResumePreview(){
			VideoPlayer.ResumePreview();
		}
		#endregion
		
		#region system
		private void Awake(){
			sceneCache = new RestrictedCache(Scene_Cache_Key, Max_Cache_Scene_Number);
		}
		
		private void Start(){
			DataSetManager.Instance.LoadDataSetCompleteEvent += LoadDataSetCompleteEventHandler;
			MetaioCallbackManager.Instance.TrackingEvent += TrackingEventHandler;
		}
		#endregion
		
		#region load
		private IEnumerator OnLoadDeviceScene(string sceneId, PatternType type, bool showImmediately, bool fromCache){
			string configUrl = string.Format(Config.SceneConfigUrl, sceneId);
			WWW configWWW = new WWW(configUrl);
			yield return configWWW;
			if(!string.IsNullOrEmpty(configWWW.error)){
				LoadDeviceSceneFail(sceneId, UIMessage.SceneLoadFail, configWWW.error, fromCache);
				yield break;
			}
			
			ARDeviceSceneConfig sceneConfig = new ARDeviceSceneConfig();
			try{
				sceneConfig.Parse(configWWW.text);
			}
			catch(System.Exception e){
				sceneConfig = null;
				LoadDeviceSceneFail(sceneId, UIMessage.SceneConfigInvalid, e.Message, fromCache);
			}
			if(sceneConfig == null){
				yield break;
			}
			
			// download the pattern images that aren't on the device yet
			List<MetaioPattern> patterns = new List<MetaioPattern>();
			foreach(string key in sceneConfig.DataSet.GetAllResourceKeys()){
				ResourceInfo patternInfo = sceneConfig.DataSet.GetResourceInfo(key);
				RemoteFileInfo imageFile = patternInfo.Files[0];
				string imagePath = Path.Combine(Application.persistentDataPath, imageFile.FileName);
				if(LocalFileManager.Instance.CheckFileState(imagePath) != FileState.Exist){
					WWW imageWWW = new WWW(ResolveUrl(configUrl, imageFile.Url));
					yield return imageWWW;
					if(!string.IsNullOrEmpty(imageWWW.error)){
						LoadDeviceSceneFail(sceneId, UIMessage.SceneLoadFail, imageWWW.error, fromCache);
						yield break;
					}
					File.WriteAllBytes(imagePath, imageWWW.bytes);
				}
				
				Texture2D image = new Texture2D(2, 2);
				image.LoadImage(File.ReadAllBytes(imagePath));
				patterns.Add(new MetaioPattern(){
					Id = patternInfo.Id, Path = imagePath, Size = 100, Thresh = 0.6f, Width = image.width, Height = image.height
				});
				Destroy(image);
				patternSceneDic[patternInfo.Id] = sceneId;
			}
			
			sceneInfoDic[sceneId] = new SceneInfo(){SceneConfig = sceneConfig, Type = type};
			if(type == PatternType.Const){
				DataSetManager.Instance.AddConstDataSets(patterns.ToArray());
			}
			else{
				DataSetManager.Instance.AddLocalDataSets(patterns.ToArray());
			}
			DataSetManager.Instance.LoadAllDataSets();
			
			if(type == PatternType.Local && !fromCache){
				sceneCache.SaveInCache(sceneId);
			}
			
			if(Config.EnableDebugLog()){
				Debug.Log(string.Format("Load scene {0} ({1}) with {2} patterns", sceneId, sceneConfig.Title, patterns.Count));
			}
			
			if(showImmediately){
				ShowContent(sceneId);
			}
		}
		
		/// <summary>
		/// A url in a scene config may be relative to the config's own url.
		/// </summary>
		private static string ResolveUrl(string configUrl, string url){
			return url.Contains("://") ? url : configUrl.Substring(0, configUrl.LastIndexOf('/') + 1) + url;
		}
		
		private void LoadDeviceSceneFail(string sceneId, UIMessage msg, string error, bool fromCache){
			if(Config.EnableDebugError()){
				Debug.LogError(string.Format("Load scene {0} fail : {1}", sceneId, error));
			}
			
			// The user didn't ask for a cached scene, so its failure isn't shown.
			if(!fromCache){
				EventCentral.UI.Send(new UIMessageEventArgs(){Msg = msg});
			}
		}
		
		private void LoadDataSetCompleteEventHandler(System.Object sender, System.EventArgs args){
			DataSetManager.LoadDataSetCompleteEventArgs loadArgs = args as DataSetManager.LoadDataSetCompleteEventArgs;
			
			// Every load numbers all the patterns again.
			cosIdSceneDic.Clear();
			if(!loadArgs.IsSuccess){
				return;
			}
			
			foreach(var patternCosId in loadArgs.PatternCosIdDic){
				if(patternSceneDic.ContainsKey(patternCosId.Key.Id)){
					cosIdSceneDic[patternCosId.Value] = patternSceneDic[patternCosId.Key.Id];
				}
			}
		}
		#endregion
		
		#region content
		private void TrackingEventHandler(System.Object sender, System.EventArgs args){
			MetaioCallbackManager.TrackingEventArgs trackingArgs = args as MetaioCallbackManager.TrackingEventArgs;
			if(!cosIdSceneDic.ContainsKey(trackingArgs.CosId)){
				return;
			}
			
			if(trackingArgs.IsTracking){
				ShowContent(cosIdSceneDic[trackingArgs.CosId]);
			}
			else{
				LoseContent(cosIdSceneDic[trackingArgs.CosId]);
			}
		}
		
		/// <summary>
		/// Builds the scene's content the first time and shows it.
		/// </summary>
		private void ShowContent(string sceneId){
			if(!sceneContentDic.ContainsKey(sceneId)){
				sceneContentDic.Add(sceneId, BuildContent(sceneId));
			}
			
			// Content kept shown in untracking mode gives way to the one found.
			SPPProjectBehaviour content = sceneContentDic[sceneId];
			if(shownContent != null && shownContent != content){
				shownContent.Show(false);
			}
			shownContent = content;
			content.Show(true);
			
			EventCentral.UI.Send(new UIAREventArgs(){Event = UIAREvent.TargetFound});
		}
		
		private void LoseContent(string sceneId){
			if(!sceneContentDic.ContainsKey(sceneId) || sceneContentDic[sceneId] != shownContent){
				return;
			}
			
			if(shownContent.TargetLostDisplay){
				EventCentral.UI.Send(new UIAREventArgs(){Event = UIAREvent.TargetLostEnableUntrackingMode});
			}
			else{
				shownContent.Show(false);
				shownContent = null;
				EventCentral.UI.Send(new UIAREventArgs(){Event = UIAREvent.TargetLost});
			}
		}
		
		private SPPProjectBehaviour BuildContent(string sceneId){
			SPPProject project = sceneInfoDic[sceneId].SceneConfig.Project;
			
			GameObject arTarget = new GameObject("ARTarget_" + sceneId);
			GameObject projectObject = new GameObject(project.Name);
			projectObject.transform.SetParent(arTarget.transform, false);
			SPPProjectBehaviour projectBehaviour = projectObject.AddComponent<SPPProjectBehaviour>();
			projectBehaviour.TargetLostDisplay = project.TargetLostDisplay == 1;
			
			foreach(SPPChapter chapter in project.Chapters){
				GameObject chapterObject = new GameObject(chapter.Name);
				chapterObject.transform.SetParent(projectObject.transform, false);
				SPPChapterBehaviour chapterBehaviour = chapterObject.AddComponent<SPPChapterBehaviour>();
				chapterBehaviour.Chapter = chapter;
				foreach(SPPNode node in chapter.Nodes){
					chapterBehaviour.NodeObjects.Add(node, BuildNode(node, chapterObject.transform, sceneId));
				}
				// the nodes start at the transforms their config gives
				chapterBehaviour.ResetNodes();
				
				projectBehaviour.Chapters.Add(chapterBehaviour);
				chapterBehaviour.Show(false);
			}
			
			if(Config.EnableDebugLog()){
				Debug.Log(string.Format("Build scene {0} content : {1}", sceneId, project.Name));
			}
			EventCentral.UI.Send(new SPPProjectBuildFinishedEventArgs(){Project = project, ARTarget = arTarget, ProjectBehaviour = projectBehaviour});
			return projectBehaviour;
		}
		
		private GameObject BuildNode(SPPNode node, Transform parent, string sceneId){
			GameObject nodeObject = new GameObject(node.Name);
			nodeObject.transform.SetParent(parent, false);
			
			SPPVideo video = node as SPPVideo;
			if(video != null){
				// The player scales its plane to the video, so the plane is a child that leaves the
				// node's own transform as its config gives it.
				GameObject videoObject = new GameObject();
				videoObject.transform.SetParent(nodeObject.transform, false);
				VideoPlayer player = videoObject.AddComponent<VideoPlayer>();
				player.IsAutoPlay = video.AutoPlay == 1;
				player.IsLoop = video.LoopCount == 1;
				player.TransparentType = video.TransparentInfo.Type;
				player.VideoScaleMode = (VideoPlayer.ScaleMode)video.AutoScale;
				player.Load(ResolveUrl(string.Format(Config.SceneConfigUrl, sceneId), video.GetOptimalVideoResInfo().Files[0].Url));
				player.AutoScale(Screen.width, Screen.height);
			}
			return nodeObject;
		}
		#endregion
	}
}
