/*
 * Declares what content scripts can read from the host and ask it to do. Read-only state covers
 * scene and touch status, finger positions, marker size, language, orientation and device id.
 * Read-write values cover gravity, shadow distance and the tag, message and share fields. The
 * methods request native actions such as taking photos, capturing, sharing, opening URLs, dialling
 * or switching apps.
 */
using System;
using UnityEngine;

namespace VeldeTorInterface
{
	/// <summary>
	/// The host app's side of SPAgent, handed in by SPAgent.Init: its state and the native
	/// actions content may ask for.
	/// </summary>
	public interface ISPInteractive
	{
		bool SeriesBeenLoadedBefore { get; }
		/// <summary>
		/// Typed as System.Enum, so any enum value can come back; callers must cast to the concrete
		/// enum type before comparing members.
		/// </summary>
		Enum SceneStatus { get; }
		string CameraDeivce { get; }
		Enum TouchStatus { get; }
		Vector2 FingerOnePos { get; }
		Vector2 FingerTwoPos { get; }
		ARResetFlag ResetARFlag { get; }
		Vector2 MarkerSize { get; }
		Vector3 Gravity { get; set; }
		float ShadowDistance { get; set; }

		string Tag { get; set; }
		string Message { get; set; }
		string ShareTag { get; set; }
		string ShareContent { get; set; }
		string ShareTitle { get; set; }
		string ShareThumbUrl { get; set; }
		string ShareUrl { get; set; }
		bool ShareSuccess { get; }
		string SysLanguage { get; }
		string ScrOrientation { get; }
		string DeviceID { get; }
		Color BrushColor { get; }
		float BrushWidth { get; }

		void setPaintObjectTransform (Transform paintObject);
		void SetAppURLImpl (string appURL);
		void SetDownloadURLImpl (string downloadURL);
		void JumpToOtherAppWithLastThreeSplitImpl (string info);
		void JumpToOtherAppImpl ();
		void ShowUIImpl ();
		void HideUIImpl ();
		void OpenURLImpl (string url);
		void SendClickEventWithLastThreeSplitImpl (string info);
		void SendDurationEventWithLastThreeSplitImpl (string info);
		void ResetARContentImpl ();
		void DismissARContentImpl ();
		void TakePhotoImpl ();
		void StartCaptureImpl ();
		void StopCaptureImpl ();
		void ChangeCameraImpl ();
		void PresentAlbumImpl ();
		void DialPhoneNumberImpl (string phoneNumber);
		void SetARKitPanel (GameObject prefab);
		void ShowBundleMessageTmpl ();
		void ShareBundleMessageTmpl ();
	}
}
