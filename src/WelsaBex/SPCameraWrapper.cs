/*
 * Wraps one Camera so other code can read and set its target texture, field of view, clip planes,
 * culling mask and depth, copy settings from another camera, and render it on demand. The camera
 * is either set directly, restored by ReadFields from saved data, or found on the same GameObject
 * in Awake. Every member checks for a camera first: getters return null or zero, and setters and
 * commands do nothing when none is set.
 */
using UnityEngine;

namespace WelsaBex
{
        public class SPCameraWrapper : VeldeTorSerializeBaseV2
        {
                /// <summary>
                /// The setter is public, so callers can point the wrapper at any camera, not only
                /// one on its own object.
                /// </summary>
                public Camera TargetCamera {
                        get;
                        set;
                }
		
		/// <summary>
		/// Key for the saved camera reference; changing it loses references saved under the old
		/// key.
		/// </summary>
		private const string Target_Camera_Save_Key = "TargetCamera";

                /// <summary>
                /// With a texture set, the camera draws into it instead of the screen, and null
                /// sends its output back to the screen.
                /// </summary>
                public RenderTexture TargetTexture
                {
                        get {
                                if (TargetCamera == null) {
                                        return null;
                                }
                                return TargetCamera.targetTexture;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }
                                TargetCamera.targetTexture = value;
                        }
                }

                public float FieldOfView
                {
                        get {
                                // Zero is the no-camera fallback here and for the clip planes and
                                // depth, so reading zero may mean the camera is missing.
                                if (TargetCamera == null) {
                                        return 0.0f;
                                }
                                return TargetCamera.fieldOfView;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }
                                TargetCamera.fieldOfView = value;
                        }
                }

                public float NearClipPlane
                {
                        get {
                                if (TargetCamera == null) {
                                        return 0.0f;
                                }
                                return TargetCamera.nearClipPlane;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }
                                TargetCamera.nearClipPlane = value;
                        }
                }

                public float FarClipPlane
                {
                        get {
                                if (TargetCamera == null) {
                                        return 0.0f;
                                }
                                return TargetCamera.farClipPlane;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }
                                TargetCamera.farClipPlane = value;
                        }
                }

                /// <summary>
                /// A bit mask with one bit per layer, so 1 &lt;&lt; 5 shows only layer 5; the
                /// no-camera fallback of 0 matches a mask that shows nothing.
                /// </summary>
                public int CullingMask
                {
                        get {
                                if (TargetCamera == null) {
                                        return 0;
                                }
                                return TargetCamera.cullingMask;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }
                                TargetCamera.cullingMask = value;
                        }
                }

                /// <summary>
                /// Cameras with a higher depth draw after those with a lower one.
                /// </summary>
                public float Depth
                {
                        get {
                                if (TargetCamera == null) {
                                        return 0.0f;
                                }
                                return TargetCamera.depth;
                        }
                        set {
                                if (TargetCamera == null) {
                                        return;
                                }

                                TargetCamera.depth = value;
                        }
                }

                void Awake ()
                {
                        // An assigned camera is kept. Otherwise the one on this GameObject is
                        // used, and if there is none the wrapper destroys itself, which Unity
                        // completes later in the frame.
                        if (TargetCamera == null) {
                                TargetCamera = GetComponent<Camera> ();
                                if (TargetCamera == null) {
                                        Destroy (this);
                                }
                        }
                }

                public override void SaveFields ()
                {
                        base.SaveFields ();
			AddSerializeComponent (Target_Camera_Save_Key, TargetCamera);
                }

                public override void ReadFields ()
                {
                        base.ReadFields ();
                        // The cast yields null if the saved entry is missing or is not a Camera,
                        // which leaves the wrapper in its no-op state.
                        TargetCamera = GetSerializeComponent (Target_Camera_Save_Key) as Camera;
                }

                /// <summary>
                /// Copies the given camera's settings onto the target, replacing any values set
                /// through the properties above.
                /// </summary>
                public void CopyFromCamera(Camera cam)
                {
                        if (TargetCamera == null) {
                                return;
                        }
                        TargetCamera.CopyFrom (cam);
                }

                /// <summary>
                /// Renders right away, outside the normal camera pass; when TargetTexture is set,
                /// the frame lands in that texture.
                /// </summary>
                public void CameraRender()
                {
                        if (TargetCamera == null) {
                                return;
                        }
                        TargetCamera.Render ();
                }
        }
}
