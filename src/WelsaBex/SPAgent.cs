/*
 * Exposes an ISPInteractive implementation, set through Init, as plain properties and commands
 * covering AR scene state, touch input, camera capture, app jumps, messaging, sharing and device
 * information. Each member checks for the implementation first. Without one, commands do nothing
 * and getters return a fallback value instead of throwing. Message and share data are sent as
 * separate setter calls followed by a trigger call, so the values must be set before the trigger.
 */
using UnityEngine;
using VeldeTorInterface;
using System;

namespace WelsaBex
{
	public class SPAgent : VeldeTorSerializeBaseV2
	{
		/// <summary>
		/// Only Init assigns this field; until then every member takes its fallback path.
		/// </summary>
		private ISPInteractive m_Agent;

		#region Setter and Getter
		public bool SeriesBeenLoadedBefore
		{
			get
			{
				if (m_Agent != null) {
					return m_Agent.SeriesBeenLoadedBefore;
				}
				return false;
			}
		}

		public string ARSceneStatus
		{
			get
			{
				if (m_Agent != null) {
					// Enum values are returned as their names through ToString, so callers compare
					// strings rather than enum members.
					return m_Agent.SceneStatus.ToString ();
				}
				return null;
			}
		}

		public string CameraDevice
		{
			get
			{
				if (m_Agent != null) {
					return m_Agent.CameraDeivce;
				}
				return null;
			}
		}

		public string TouchStatus
		{
			get
			{
				if (m_Agent != null) {
					return m_Agent.TouchStatus.ToString ();
				}
				return null;
			}
		}

		public Vector2 FingerOnePos
		{
			get
			{
				if (m_Agent != null) {
					return m_Agent.FingerOnePos;
				}
				return Vector2.zero;
			}
		}

		public Vector2 FingerTwoPos
		{
			get
			{
				if (m_Agent != null) {
					return m_Agent.FingerTwoPos;
				}
				return Vector2.zero;
			}
		}
		#endregion

		/// <summary>
		/// Hands this object's transform to the implementation only if Init ran before Start; an
		/// Init after Start never sends it.
		/// </summary>
		public void Start() {
			if (m_Agent != null) {
				m_Agent.setPaintObjectTransform (this.transform);
			}
		}

                #region Setter and Getter
                public int ResetARFlag
                {
                        get {
                                if (m_Agent != null) {
                                        return (int)m_Agent.ResetARFlag;
                                }
                                // The enum is exposed as an int, and with no implementation it
                                // reports NotReset.
                                return (int)ARResetFlag.NotReset;
                        }
                }
		public Vector2 MarkerSize
		{
			get {
				if (m_Agent != null) {
					return m_Agent.MarkerSize;
				}
				// (-1,-1) marks an unknown marker size.
				return new Vector2 (-1, -1);
			}
		}

		public Vector3 Gravity
		{
			get {
				if (m_Agent != null) {
					return m_Agent.Gravity;
				}
				return Vector3.zero;
			}
			// Writes are dropped when there is no implementation, and the getter then returns
			// zero.
			set {
				if (m_Agent != null) {
					m_Agent.Gravity = value;
				}
			}
		}

		public float ShadowDistance
		{
			get {
				if (m_Agent != null) {
					return m_Agent.ShadowDistance;
				}
				// -1 is the no-implementation answer, and a set is ignored in that case.
				return -1;
			}
			set {
				if (m_Agent != null) {
					m_Agent.ShadowDistance = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// Marked Obsolete in favour of JumpToOtherAppWithLastThreeSplit, but it still forwards the
		/// call when an implementation exists.
		/// </summary>
		[Obsolete("use JumpToOtherAppWithLastThreeSplit")]
		public void SetAppURL(string appURL) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.SetAppURLImpl (appURL);
		}

		[Obsolete("use JumpToOtherAppWithLastThreeSplit")]
		public void SetDownloadURL(string downloadURL) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.SetDownloadURLImpl (downloadURL);
		}
		
		public void JumpToOtherAppWithLastThreeSplit(string info) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.JumpToOtherAppWithLastThreeSplitImpl (info);
		}
		
		[Obsolete("use JumpToOtherAppWithLastThreeSplit")]
		public void JumpToOtherApp() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.JumpToOtherAppImpl ();
		}
		
		public void ShowUI()
		{
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShowUIImpl ();
		}
		
		public void HideUI() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.HideUIImpl ();
		}

		public void OpenURL(string url) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.OpenURLImpl (url);
		}
		
		public void SendClickEventWithLastThreeSplit(string info) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.SendClickEventWithLastThreeSplitImpl (info);
		}
		
		public void SendDurationEventWithLastThreeSplit(string info) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.SendDurationEventWithLastThreeSplitImpl (info);
		}
		
		public void ResetARContent() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ResetARContentImpl ();
		}

		public void DismissARContent() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.DismissARContentImpl ();
		}

		public void TakePhoto() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.TakePhotoImpl ();
		}
		
		public void StartCapture() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.StartCaptureImpl ();
		}
		
		public void StopCapture() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.StopCaptureImpl ();
		}

		public void ChangeCamera() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ChangeCameraImpl ();
		}

		public void PresentAlbum() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.PresentAlbumImpl ();
		}

		public void DialPhoneNumber(string phoneNumber) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.DialPhoneNumberImpl (phoneNumber);
		}

		public void SetARPanel(GameObject prefab) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.SetARKitPanel (prefab);
		}

		#region Setter and Getter
		/// <summary>
		/// Tag and Message are only stored on the implementation; SendMessageToNative is what uses
		/// them, so set both first.
		/// </summary>
		public void SetTag(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.Tag = value;
		}

		public void SetMessage(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.Message = value;
		}
		#endregion

		public void SendMessageToNative() {
			if (m_Agent == null) {
				return;
			}
			// The trigger takes no arguments and works from whatever Tag and Message were last
			// set.
			m_Agent.ShowBundleMessageTmpl ();
		}

		#region Setter and Getter
		/// <summary>
		/// The five share setters only stage values; ShareBundleMessage sends them, and
		/// ShareSuccess reads back a flag from the implementation.
		/// </summary>
		public void SetShareTag(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareTag = value;
		}

		public void SetShareContent(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareContent = value;
		}

		public void SetShareTitle(string value)
		{
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareTitle = value;
		}

		public void SetThumbUrl(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareThumbUrl = value;
		}

		public void SetShareUrl(string value) {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareUrl = value;
		}

		public void ShareBundleMessage() {
			if (m_Agent == null) {
				return;
			}
			m_Agent.ShareBundleMessageTmpl ();
		}

		public bool ShareSuccess
		{
			get {
				if (m_Agent == null) {
					return false;
				}
				return m_Agent.ShareSuccess;
			}
		}

		/// <summary>
		/// "Unknown" is returned for both language and orientation when no implementation is set,
		/// while DeviceID returns an empty string.
		/// </summary>
		public string SysLanguage
		{
			get {
				if (m_Agent == null) {
					return "Unknown";
				}
				return m_Agent.SysLanguage;
			}
		}

		public string ScrOrientation
		{
			get {
				if (m_Agent == null) {
					return "Unknown";
				}
				return m_Agent.ScrOrientation;
			}
		}

		public string DeviceID
		{
			get {
				if (m_Agent == null) {
					return string.Empty;
				}
				return m_Agent.DeviceID;
			}
		}

		/// <summary>
		/// With no implementation, the brush falls back to red with a width of 1.0.
		/// </summary>
		public Color BrushColor
		{
			get {
				if (m_Agent == null) {
					return Color.red;
				}
				return m_Agent.BrushColor;
			}
		}

		public float BrushWidth
		{
			get {
				if (m_Agent == null) {
					return 1.0f;
				}
				return m_Agent.BrushWidth;
			}
		}
		#endregion

		/// <summary>
		/// There is no null check, so passing null puts every member back on its fallback path.
		/// </summary>
		public void Init(ISPInteractive agent) {
			m_Agent = agent;
		}
	}
}
