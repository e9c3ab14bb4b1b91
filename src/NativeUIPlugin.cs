/*
 * Thin bridge from Unity to a static Java plugin class on Android: each public method calls one
 * static method by name, passing strings where arguments are needed. Two helpers make the call,
 * one without and one with a return value, and both log and swallow exceptions. On Start a
 * coroutine tells the native side that the Unity player has loaded.
 */
using UnityEngine;
using System.Collections;

public class NativeUIPlugin : MonoBehaviour {

	private void CallJavaClassStatic(string method, params object[] args){
		string className = "cn.easyar.veldetor.plugin.UIPlugin";
		try {
			using (AndroidJavaClass cls = new AndroidJavaClass (className))
			{
				cls.CallStatic(method, args);
			}
		} catch (System.Exception e){
			Debug.LogError("CallJavaClassStatic Error : " + e.ToString());
		}
	}
	
	/// <summary>
	/// On any exception the default of T is returned: 0 for int and null for string, which
	/// MainManager reads as an unknown frequency or model.
	/// </summary>
	private T CallJavaClassStatic<T>(string method, params object[] args){
		string className = "cn.easyar.veldetor.plugin.UIPlugin";
		T result = default(T);
		try {
			using (AndroidJavaClass cls = new AndroidJavaClass (className))
			{
				result = cls.CallStatic<T>(method, args);
			}
		} catch (System.Exception e){
			Debug.LogError("CallJavaClassStatic Error : " + e.ToString());
		}

		return result;
	}

	#region for unity call

	public void ARTargetFound(){
		CallJavaClassStatic("arTargetFound");
	}

	public void ARTargetLost(){
		CallJavaClassStatic("arTargetLost");
	}

	public void ARTargetLostEnableUntrackingMode(){
		CallJavaClassStatic("arTargetLostEnableUntrackingMode");
	}

	public void TakePhotoDone(string pathName){
		CallJavaClassStatic("takePhotoDone", pathName);
	}

	public void SharePhotoDone(){
		CallJavaClassStatic("sharePhotoDone");
	}

	public void BackKeyPressed(){
		CallJavaClassStatic("backKeyPressed");
	}

	public void BackspaceKeyPressed(){
		CallJavaClassStatic("backspaceKeyPressed");
	}

	public void NumberKeyPressed(int n){
		// The digit is sent as text, so key 5 arrives as "5".
		CallJavaClassStatic("numberKeyPressed", n.ToString());
	}

	public void ShowMessage(string code){
		CallJavaClassStatic("showMessage", code);
	}

	public void OpenInAppBrowser(string url){
		CallJavaClassStatic("openInAppBrowser", url);
	}
	
	public void OpenOtherApp(string url, string download){
		CallJavaClassStatic("openOtherApp", url, download);
	}
	
	public int GetCPUCores(){
		return CallJavaClassStatic<int>("getCPUCores");
	}
	
	public int GetCPUMaxFreq(){
		return CallJavaClassStatic<int>("getCPUMaxFreq");
	}
	
	public string GetPhoneModel(){
		return CallJavaClassStatic<string>("getPhoneModel");
	}
	
	public void HideNativeUI(){
		CallJavaClassStatic("hideNativeUI");
	}
	
	public void ShowNativeUI(){
		CallJavaClassStatic("showNativeUI");
	}
	
	public string GetVersionName(){
		return CallJavaClassStatic<string>("getVersionName");
	}
	
	public string GetVersionCode(){
		return CallJavaClassStatic<string>("getVersionCode");
	}
	
	public string GetChannelName(){
		return CallJavaClassStatic<string>("getChannelName");
	}
	#endregion
	
	private IEnumerator UnityPlayerLoaded(){
		// Yielding a plain value resumes the coroutine on the next frame, so unityPlayerLoaded is
		// sent one frame after Start.
		yield return 30;
		CallJavaClassStatic("unityPlayerLoaded");
	}
	
	private void Start(){
		StartCoroutine(UnityPlayerLoaded());
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
