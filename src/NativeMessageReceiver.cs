/*
 * Receives messages that the Android side sends to this game object by name, each carrying one
 * string, and forwards them to MainManager or the native plugin.
 */
using UnityEngine;
using DraveRix;

public class NativeMessageReceiver : MonoBehaviour {
	private MainManager mainManager;
	private NativeUIPlugin nativeUIPlugin;
	
	private void Start(){
		// Native code addresses this component by its game object's name, so under any other name
		// its messages never arrive.
		if(name != "NativeMessageReceiver"){
			Debug.LogError("NativeMessageReceiver must be add to a game object with name NativeMessageReceiver");
		}
		
		nativeUIPlugin = GameObject.FindObjectOfType<NativeUIPlugin>();
		mainManager = GameObject.FindObjectOfType<MainManager>();
	}
	
	public void CommonMessage(string msg){
		Debug.Log("Got Message from native side : " + msg);
	}

	public void PausePreview(string msg){
		mainManager.PausePreview ();
	}

	public void ResumePreview(string msg){
		mainManager.ResumePreview ();
	}
	
	public void ToggleFlash(string msg){
	}
	
	public void SubmitInvitationCode(string msg){
		if(msg != null){
			// The invitation code is used as the scene id for a local scene, not shown
			// immediately.
			mainManager.LoadScene(msg, PatternType.Local);
		}
	}
	
	public void ResetContent(string msg){
		mainManager.ResetARContent();
	}
	
	public void DismissAR(string msg){
		mainManager.DismissAR();
	}
	
	public void ShowARImmediately(string msg){
		// Like SubmitInvitationCode, but the content is shown immediately.
		mainManager.LoadScene(msg, PatternType.Local, true);
	}
	
	public void TakePhoto(string msg){
		ScreenshotManager screenshotManager = GameObject.FindObjectOfType<ScreenshotManager>();
		// The callback runs after the capture completes and hands the JPG path to the native side.
		screenshotManager.CaptureScreenshot(() =>{
			nativeUIPlugin.TakePhotoDone(screenshotManager.JpgScreenshotPath);
		});
	}
}
