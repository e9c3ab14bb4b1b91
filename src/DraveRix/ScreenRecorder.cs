/*
 * Captures the camera's rendered frames and forwards them to an Android recorder plugin through
 * static Java calls. StartScreenRecording prepares the plugin at screen size, then sets
 * IsRecording and enables the component so OnRenderImage runs. Each frame is blitted through
 * unchanged and its native texture id is sent to UpdateRecording. StopScreenRecording disables the
 * component and hands the plugin this GameObject's name and "OnRecordingCompleted", and
 * OnRecordingCompleted raises RecordingCompletedEvent with the output string.
 */
using System;
using UnityEngine;

namespace DraveRix
{
    [RequireComponent(typeof(Camera))]
    public class ScreenRecorder : MonoBehaviour
    {
        /// <summary>
        /// Payload for RecordingCompletedEvent; Output carries the string given to
        /// OnRecordingCompleted, which is logged as the save path.
        /// </summary>
        public class RecordingCompletedEventArgs : EventArgs
        {
            public string Output;
        }

        /// <summary>
        /// Assigned in Awake, so the most recently awakened ScreenRecorder replaces any earlier
        /// one; it stays null until then.
        /// </summary>
        private static ScreenRecorder s_Instance = null;
        public static ScreenRecorder Instance
        {
            get
            {
                if (s_Instance == null && Config.EnableDebugError())
                {
                    Debug.LogError("[Unity] Can't found ScreenRecorder");
                }

                return s_Instance;
            }
        }

        /// <summary>
        /// Declared as a plain EventHandler, so handlers must cast EventArgs to
        /// RecordingCompletedEventArgs to read Output.
        /// </summary>
        public event EventHandler RecordingCompletedEvent = null;
        public bool IsRecording { get; private set; }

        private void Awake()
        {
            s_Instance = this;
            IsRecording = false;
            // Starting disabled keeps Unity from calling OnRenderImage until a recording starts.
            this.enabled = false;
        }

        /// <summary>
        /// The blit runs first so the screen still shows the frame; the source texture is the one
        /// whose id is recorded.
        /// </summary>
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest);

            if (IsRecording)
            {
                UpdateRecording(src.GetNativeTextureID());
            }
        }

        public void StartScreenRecording(string arName, string ieID, bool watermarkDisable, string meta)
        {
            if (IsRecording)
            {
                if (Config.EnableDebugError())
                {
                    Debug.LogError("[Unity] Is recording, can't start another one");
                }
                return;
            }

            // Screen size is used for both texture and output. A false result, including the
            // default false returned when the Java call throws, aborts with "PrepareFailed".
            if (!PrepareRecording(Screen.width, Screen.height, Screen.width, Screen.height))
            {
                RecordingErrorReport("PrepareFailed");
                return;
            }

            // The flag is set and the component enabled before the plugin starts, so frames flow
            // once StartRecording returns.
            IsRecording = true;
            this.enabled = true;
            StartRecording(arName, ieID, watermarkDisable, meta);
        }

        public void StopScreenRecording()
        {
            if (!IsRecording)
            {
                if (Config.EnableDebugError())
                {
                    Debug.LogError("[Unity] Isn't recording, can't do stop action");
                }

                return;
            }

            // Clearing the flag and disabling first stops further UpdateRecording calls before the
            // plugin is told to stop.
            IsRecording = false;
            this.enabled = false;
            // The object name and method name are passed as readyReceiver and readyReceiverMethod;
            // OnRecordingCompleted is reached only through that name.
            StopRecording(gameObject.name, "OnRecordingCompleted");
        }

        void OnRecordingCompleted(string output)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Recording completed, save path : " + output);
            }

            if (RecordingCompletedEvent != null)
            {
                RecordingCompletedEvent(this, new RecordingCompletedEventArgs { Output = output });
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so callers never learn that a void plugin call
        /// failed.
        /// </summary>
        private void CallJavaClassStatic(string method, params object[] args)
        {
            string JAVA_CLASS = "cn.easyar.veldetor.plugin.RecorderPlugin";
            try
            {
                // A new AndroidJavaClass is created and disposed on every call, including the
                // per-frame update.
                using (AndroidJavaClass javaClass = new AndroidJavaClass(JAVA_CLASS))
                {
                    javaClass.CallStatic(method, args);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("CallJavaClassStatic Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// On any exception this returns default(T), e.g. false for bool.
        /// </summary>
        private T CallJavaClassStatic<T>(string method, params object[] args)
        {
            string JAVA_CLASS = "cn.easyar.veldetor.plugin.RecorderPlugin";
            T result = default(T);
            try
            {
                using (AndroidJavaClass javaClass = new AndroidJavaClass(JAVA_CLASS))
                {
                    result = javaClass.CallStatic<T>(method, args);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("CallJavaClassStatic Error : " + ex.ToString());
            }

            return result;
        }

        private bool PrepareRecording(int textureWidth, int textureHeight, int outputWidth, int outputHeight)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log(string.Format("[Unity] Prepare recording : {0}x{1}",textureWidth, textureHeight));
            }

            return CallJavaClassStatic<bool>("PrepareRecording", textureWidth, textureHeight, outputWidth, outputHeight);
        }

        private void StartRecording(string arName, string ieID, bool watermarkDisable, string meta)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Start recording");
            }

            CallJavaClassStatic("StartRecording", arName, ieID, watermarkDisable, meta);
        }

        /// <summary>
        /// Runs once per rendered frame while recording, so debug logging here produces one line
        /// per frame.
        /// </summary>
        private void UpdateRecording(int textureID)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Update recording : texture id " + textureID);
            }

            CallJavaClassStatic("UpdateRecording", textureID);
        }

        private void StopRecording(string readyReceiver, string readyReceiverMethod)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Stop recording");
            }

            CallJavaClassStatic("StopRecording", readyReceiver, readyReceiverMethod);
        }

        /// <summary>
        /// The error text is forwarded to the plugin's OnErrorRecording after the optional log.
        /// </summary>
        private void RecordingErrorReport(string errorMsg)
        {
            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Recording error : " + errorMsg);
            }

            CallJavaClassStatic("OnErrorRecording", errorMsg);
        }
    }
}
