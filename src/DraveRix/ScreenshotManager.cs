using UnityEngine;
using System.Collections;
using System.IO;

namespace DraveRix{
	
	/// <summary>
	/// Captures the screen once the frame is drawn and writes it as a JPG under persistentDataPath;
	/// each capture overwrites the last one.
	/// </summary>
	public class ScreenshotManager : MonoBehaviour{
		private const string Jpg_Screenshot_Name = "Screenshot.jpg";
		
		/// <summary>
		/// The path of the last screenshot, set before the capture callback is called.
		/// </summary>
		public string JpgScreenshotPath { get; private set; }
		
		public void CaptureScreenshot(System.Action callback){
			StartCoroutine(OnCaptureScreenshot(callback));
		}
		
		private IEnumerator OnCaptureScreenshot(System.Action callback){
			// The screen holds the whole frame only after every camera has drawn it.
			yield return new WaitForEndOfFrame();
			
			Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenshot.Apply();
			
			JpgScreenshotPath = Path.Combine(Application.persistentDataPath, Jpg_Screenshot_Name);
			File.WriteAllBytes(JpgScreenshotPath, screenshot.EncodeToJPG());
			Destroy(screenshot);
			
			if(Config.EnableDebugLog()){
				Debug.Log("Screenshot saved : " + JpgScreenshotPath);
			}
			
			if(callback != null){
				callback();
			}
		}
	}
}
