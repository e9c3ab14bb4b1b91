/*
 * Keeps the camera in continuous autofocus by calling static methods on an Android Java plugin
 * class. After the SDK ready event, a coroutine asks for continuous autofocus and, while the
 * plugin refuses, triggers a single focus and retries every three seconds. Pausing the app stops
 * the coroutine and resuming starts it again.
 */
using UnityEngine;
using System.Collections;

namespace DraveRix{
		
	public class FocusController : MonoBehaviour {
		private string className = "cn.easyar.veldetor.plugin.UIPlugin";
		
		/// <summary>
		/// Any exception from the Java bridge is logged and swallowed, so callers get no signal of
		/// failure.
		/// </summary>
		private void CallJavaClassStatic(string method, params object[] args){
			try {
				using (AndroidJavaClass cls = new AndroidJavaClass (className))
				{
					cls.CallStatic(method, args);
				}
			} catch (System.Exception e){
				Debug.LogError("CallJavaClassStatic Error : " + e.ToString());
			}
		}

		private void SetFocusModeNormal(){
			CallJavaClassStatic("setFocusModeNormal");
		}
		
		/// <summary>
		/// A failed Java call counts as a refusal and returns false, which keeps NaiveAutoFocus
		/// retrying.
		/// </summary>
		private bool SetFocusModeContinuousAuto(){
			try {
				bool result = false;
				using (AndroidJavaClass cls = new AndroidJavaClass (className))
				{
					result = cls.CallStatic<bool>("setFocusModeContinuousAuto");
				}
				return result;
			} catch (System.Exception e){
				Debug.LogError("CallJavaClassStatic Error : " + e.ToString());
				return false;
			}
		}
		
		private void SetFocusModeInfinity(){
			CallJavaClassStatic("setFocusModeInfinity");
		}
		
		private void TriggerAutoFocus(){
			CallJavaClassStatic("triggerAutoFocus");
		}
		
		private void Start () {
			MetaioCallbackManager.Instance.SDKReadyEvent += MetaioSDKReadyEventHandler;
		}
		
		private void OnApplicationPause(bool pauseStatus){
			if(pauseStatus){
				StopAutoFocus();
			}
			else{
				StartAutoFocus();
			}
		}
		
		private IEnumerator NaiveAutoFocus(){
			while(!SetFocusModeContinuousAuto()){
				TriggerAutoFocus();
				yield return new WaitForSeconds(3);
			}
		}
		
		private void StartAutoFocus(){
			// Started and stopped by name so StopAutoFocus can end this exact coroutine.
			StartCoroutine("NaiveAutoFocus");
		}
		
		private void StopAutoFocus(){
			StopCoroutine("NaiveAutoFocus");
		}
		
		#region metaio SDK event handler
		private void MetaioSDKReadyEventHandler(System.Object sender, System.EventArgs args){
			StartAutoFocus();
		}
		#endregion
	}
}
