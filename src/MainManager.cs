/*
 * Top-level controller that connects the AR scene manager with the Android native UI. Start looks
 * up both components, starts analytics, registers listeners for UI AR and message events, and
 * loads the initial scene. Update forwards Escape, Backspace and number keys to the native side.
 * When the SDK reports ready, the camera resolution is chosen first from a per-model table and
 * otherwise from the CPU's maximum frequency. The public methods are called by
 * NativeMessageReceiver to load scenes, reset or dismiss content and pause or resume the preview.
 */
using UnityEngine;
using System.Collections.Generic;
using DraveRix;

public class MainManager : MonoBehaviour {

	private Dictionary<string, object> modelConfig;
	/// <summary>
	/// Frequency thresholds compared with GetCPUMaxFreq to pick one of three camera resolutions.
	/// </summary>
	private const int High_Freq = 2100000;
	private const int Low_Freq = 1400000;
	
	private ARSceneManager arSceneManager;
	private NativeUIPlugin nativeUIPlugin;
	
	private string sceneId = "1234567890";
	
	/// <summary>
	/// Set by OnApplicationPause and cleared on the next Update; nothing else in this class reads
	/// it.
	/// </summary>
	private bool resumeFromAppPause;
	
	// Use this for initialization
	void Start () {
		Shader.WarmupAllShaders();
		
		// Both are looked up once; every later call assumes one of each exists in the scene.
		arSceneManager = FindObjectOfType<ARSceneManager>();
		nativeUIPlugin = FindObjectOfType<NativeUIPlugin>();
		
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", nativeUIPlugin.GetChannelName());
		
		EventCentral.UI.Register(UIAREventListener);
		EventCentral.UI.Register(UIMessageEventListener);
		
		MetaioCallbackManager.Instance.SDKReadyEvent += MetaioSDKReadyEventHandler;
		
		// init and load scene
		arSceneManager.AppVersion = nativeUIPlugin.GetVersionName();
		// The startup scene is loaded with the Const pattern type and is not shown immediately.
		arSceneManager.LoadDeviceScene(sceneId, PatternType.Const, false, false);
		arSceneManager.LoadCacheDeviceScene();
	}
	
	// Update is called once per frame
	void Update () {		
		if(Input.GetKeyDown(KeyCode.Escape)){
			nativeUIPlugin.BackKeyPressed();
		}
		else if(Input.GetKeyDown(KeyCode.Backspace)){
			nativeUIPlugin.BackspaceKeyPressed();
		}
		
		#region Debug
		KeyCode[] numKeys = new KeyCode[] { KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
				KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };
		// numKeys is ordered Alpha0 to Alpha9, so index i is the digit pressed: Alpha7 sends 7.
		for(int i = 0; i < numKeys.Length; i++){
			if(Input.GetKeyDown(numKeys[i])){
				nativeUIPlugin.NumberKeyPressed(i);
			}	
		}
		#endregion
		
		if(resumeFromAppPause){
			resumeFromAppPause = false;
		}
	}
	
	/// <summary>
	/// Load scene. PatternType is Const or Local
	/// </summary>
	/// <param name="sceneId">Scene identifier.</param>
	/// <param name="type">Pattern type.</param>
	public void LoadScene(string sceneId, PatternType type, bool showImmediately = false){

		string versionName = nativeUIPlugin.GetVersionName();
		
		// load scene
		arSceneManager.LoadDeviceScene(sceneId, type, showImmediately, false);
	}
	
	/// <summary>
	/// Dismiss the ar.
	/// </summary>
	public void DismissAR(){
		arSceneManager.DismissARContent();
	}
	
	/// <summary>
	/// Reset the ar content.
	/// </summary>
	public void ResetARContent(){
		arSceneManager.ResetARContent();
	}
	
	#region metaio
	private void MetaioSDKReadyEventHandler(System.Object sender, System.EventArgs args){
		// The model table takes priority and CPU frequency is the fallback; if both return false
		// the camera keeps its current settings.
		if(ModifyResolutionByModel()){
			return;
		}
		
		if(ModifyResolutionByCPUFreq()){
			return;
		}
	}
	
	private bool ModifyResolutionByModel(){
		bool modified = true;
		
		// Only the first camera the SDK lists is configured and restarted.
		metaio.MetaioCamera metaioCamera = metaio.MetaioSDKUnity.getCameraList()[0];
		string modelName = nativeUIPlugin.GetPhoneModel();
		if(modelName == null){
			return false;
		}
		
		// Lookups use the lowercased name, so table keys must be lowercase to match.
		modelName = modelName.ToLower();
		if(modelConfig == null){
			// The table is loaded once and cached in modelConfig.
			modelConfig = ModelConfig.GetModelConfig();
		}

		if(modelConfig.ContainsKey(modelName)){
			Dictionary<string, object> config = modelConfig[modelName] as Dictionary<string, object>;
			// Each entry holds ResWidth, ResHeight and DownSample values that are parsed from
			// their string form; a non-numeric value throws.
			metaioCamera.resolution = new metaio.Vector2di(int.Parse(config["ResWidth"].ToString()), int.Parse(config["ResHeight"].ToString()));
			metaioCamera.downsample = uint.Parse(config["DownSample"].ToString());
		}
		else{
			modified = false;
		}
		
		if(modified){
			// The camera is restarted only when a table entry matched.
			metaio.MetaioSDKUnity.startCamera(metaioCamera);
		}
		
		return modified;
	}
	
	private bool ModifyResolutionByCPUFreq(){
		metaio.MetaioCamera metaioCamera = metaio.MetaioSDKUnity.getCameraList()[0];
		int cpuFreq = nativeUIPlugin.GetCPUMaxFreq();
		// Zero, which is also what NativeUIPlugin returns when the Java call fails, is treated as
		// unknown and leaves the camera unchanged.
		if(cpuFreq == 0){
			return false;
		}
		
		// Example: a reading of 1800000 is below High_Freq but at least Low_Freq, so the camera
		// gets 640x480.
		if(cpuFreq >= High_Freq){
			metaioCamera.resolution = new metaio.Vector2di(720, 540);
			metaioCamera.downsample = 1;
		}
		else if(cpuFreq >= Low_Freq) {
			metaioCamera.resolution = new metaio.Vector2di(640, 480);
			metaioCamera.downsample = 1;
		}
		else {
			metaioCamera.resolution = new metaio.Vector2di(480, 360);
			metaioCamera.downsample = 1;
		}
		
		metaio.MetaioSDKUnity.startCamera(metaioCamera);
		return true;
	}
	#endregion
	
	#region event

	/// <summary>
	/// Raises the AREvent event.
	/// </summary>
	/// <returns>The AREvent event handler.</returns>
	/// <param name="args">Arguments.</param>
	private bool UIAREventListener(EventBusArgs args){
		// Returns false for other event types; any UIAREventArgs, even one with an unknown event,
		// returns true.
		if(!(args is UIAREventArgs)){
			return false;
		}
		
		UIAREventArgs uiArgs = args as UIAREventArgs;
		switch(uiArgs.Event){
		case UIAREvent.TargetFound:
			nativeUIPlugin.ARTargetFound();
			UmengLogImageTargetFound();
			break;
		case UIAREvent.TargetLost:
			nativeUIPlugin.ARTargetLost();
			UmengLogImageTargetLost();
			break;
		case UIAREvent.TargetLostEnableUntrackingMode:
			nativeUIPlugin.ARTargetLostEnableUntrackingMode();
			break;
		case UIAREvent.ShowNativeUI:
			nativeUIPlugin.ShowNativeUI();
			break;
		case UIAREvent.HideNativeUI:
			nativeUIPlugin.HideNativeUI();
			break;
		case UIAREvent.OpenUrl:
			// For OpenUrl, Args carries the URL, read through ToString.
			nativeUIPlugin.OpenInAppBrowser(uiArgs.Args.ToString());
			break;
		case UIAREvent.JumpOtherApp:
			// For JumpOtherApp, Args must be a list of at least two strings: the app URL first,
			// the download link second.
			nativeUIPlugin.OpenOtherApp((uiArgs.Args as List<string>)[0].ToString(), (uiArgs.Args as List<string>)[1].ToString());
			break;
		default:
			Debug.LogWarning("Unknown ui ar event : " + uiArgs.Event.ToString());
			break;
		}
		
		return true;
	}
	
	private void UmengLogImageTargetFound(){
		Umeng.Analytics.Event ("ImageTargetFound");
	}
	
	private void UmengLogImageTargetLost(){
		Umeng.Analytics.Event ("ImageTargetLost");
	}
	
	/// <summary>
	/// Raises the UIMessageEvent event.
	/// </summary>
	/// <returns>The UIMessageEvent event handler.</returns>
	/// <param name="args">Arguments.</param>
	private bool UIMessageEventListener(EventBusArgs args){
		if(!(args is UIMessageEventArgs)){
			return false;
		}
		
		UIMessageEventArgs uiArgs = args as UIMessageEventArgs;
		// The message enum is sent as its integer value in text; a value of 3 is sent as "3".
		nativeUIPlugin.ShowMessage(((int)uiArgs.Msg).ToString());
		return true;
	}

	private void OnApplicationPause(System.Boolean pause)
	{
		// Set on both pause and resume, since the pause argument is not checked.
		resumeFromAppPause = true;
	}
	#endregion
	
	#region outer call
	/// <summary>
	/// Pauses the preview.
	/// </summary>
	public void PausePreview(){
		arSceneManager.PausePreview ();
	}
	
	/// <summary>
	/// Resumes the preview.
	/// </summary>
	public void ResumePreview(){
		arSceneManager.ResumePreview ();
	}
	#endregion


}
