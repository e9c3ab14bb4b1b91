/*
 * Exposes a native speech library to C# through P/Invoke. Each public static method of MSCDLL
 * passes its arguments unchanged to the matching extern in the nested p_m_MSCDLL class, which
 * binds to libMSCPlugin. Calls that return a native C string pointer are copied into managed
 * strings with Marshal.PtrToStringAnsi, while QTTSAudioGet returns its raw pointer. Results and
 * error codes come back through return values and ref/out parameters. MSPLOG.Debug turns a
 * returned code into a success flag, and MSPLoginBehaviour calls MSPLogin on enable and MSPLogout
 * on disable.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Text;
using SPVoiceAIInterface;

namespace IFlySDK
{
    public class MSCDLL
    {
        /// <summary>
        /// Every DllImport below uses this name, and the runtime resolves it through its native
        /// library search, so all externs bind to the same library.
        /// </summary>
        const string MSCDLL_PATH = "libMSCPlugin";
        public MSCDLL() { }

        public static int MSPLogin(string username, string password, string appid)
        {
            // The third argument goes to the native parameter named configs, and MSPLoginBehaviour
            // passes a "key = value" string (its AppId constant) here rather than a bare id.
            return p_m_MSCDLL.MSPLogin(username, password, appid);
        }

        /// <summary>
        /// paramValue is a buffer the caller allocates and the native side fills; valueLen is
        /// passed by reference so the native call can read and update it.
        /// </summary>
        public static int MSPGetParam(string paramName, StringBuilder paramValue, ref uint valueLen)
        {
            return p_m_MSCDLL.MSPGetParam(paramName, paramValue, ref valueLen);
        }

        public static string MSPSearch(string paramValue, byte[] textData, ref uint dataLen, ref int errorCode)
        {
            // The text is passed as raw bytes rather than a string so the caller picks the
            // encoding (IFlyQABehaviour sends UTF-8), because string parameters of these externs
            // use the default ANSI marshalling. PtrToStringAnsi gives null for a null pointer.
            return Marshal.PtrToStringAnsi(p_m_MSCDLL.MSPSearch(paramValue, textData, ref dataLen, ref errorCode));
        }

        public static string MSPUploadData(string dataName, byte[] data, uint dataSize, string paramValue, ref int errorCode)
        {
            return Marshal.PtrToStringAnsi(p_m_MSCDLL.MSPUploadData(dataName, data, dataSize, paramValue, ref errorCode));
        }

        public static int MSPLogout()
        {
            return p_m_MSCDLL.MSPLogout();
        }

        public static string QISRSessionBegin(string gramarList, string paramValue, ref int errorCode)
        {
            // A null native pointer becomes a null session id, so check errorCode before passing
            // the id to the other QISR calls.
            return Marshal.PtrToStringAnsi(p_m_MSCDLL.QISRSessionBegin(gramarList, paramValue, ref errorCode));
        }

        /// <summary>
        /// waveData is a raw pointer, so the caller must keep the audio buffer alive and unmoved
        /// for the whole call; the status enums cross as their integer values.
        /// </summary>
        public static int QISRAudioWrite(string sessionID, IntPtr waveData, uint waveLen, AudioStatus audioStatus, ref EpStatus epStatus, ref RecogStatus recogStatus)
        {
            return p_m_MSCDLL.QISRAudioWrite(sessionID, waveData, waveLen, audioStatus, ref epStatus, ref recogStatus);
        }

        public static string QISRGetResult(string sessionID, out RecogStatus rsltStatus, int waitTime, out int errorCode)
        {
            return Marshal.PtrToStringAnsi(p_m_MSCDLL.QISRGetResult(sessionID, out rsltStatus, waitTime, out errorCode));
        }

        public static int QISRSessionEnd(string sessionID, string hints)
        {
            return p_m_MSCDLL.QISRSessionEnd(sessionID, hints);
        }

        public static string QTTSSessionBegin(string paramValue, out int errorCode)
        {
            return Marshal.PtrToStringAnsi(p_m_MSCDLL.QTTSSessionBegin(paramValue, out errorCode));
        }

        public static IntPtr QTTSAudioGet(string sessionID, out uint audioLen, out int synthStatus, out int errorCode)
        {
            // Unlike the string-returning calls, the audio pointer is not copied here; the caller
            // copies audioLen bytes from it, for example with Marshal.Copy.
            return p_m_MSCDLL.QTTSAudioGet(sessionID, out audioLen, out synthStatus, out errorCode);
        }

        public static int QTTSGetParam(string sessionID, string paramName, StringBuilder paramValue, ref uint valueLen)
        {
            return p_m_MSCDLL.QTTSGetParam(sessionID, paramName, paramValue, ref valueLen);
        }

        public static int QTTSTextPut(string sessionID, string textString, uint textLen, string param)
        {
            // textLen is not derived from textString here, so the caller supplies the length the
            // native side should read.
            return p_m_MSCDLL.QTTSTextPut(sessionID, textString, textLen, param);
        }

        public static int QTTSSessionEnd(string sessionID, string hints)
        {
            return p_m_MSCDLL.QTTSSessionEnd(sessionID, hints);
        }

        class p_m_MSCDLL
        {
            [DllImport(MSCDLL_PATH)]
            public static extern int MSPLogin(string username, string password, string configs);

            [DllImport(MSCDLL_PATH)]
            public static extern int MSPGetParam(string paramName, StringBuilder paramValue, ref uint valueLen);

            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr MSPSearch(string paramValue, byte[] textData, ref uint dataLen, ref int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr MSPUploadData(string dataName, byte[] data, uint dataSize, string paranValue, ref int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern int MSPLogout();

            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr QISRSessionBegin(string gramarList, string paramValue, ref int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern int QISRAudioWrite(string sessionID, IntPtr waveData, uint waveLen, AudioStatus audioStatus, ref EpStatus epStatus, ref RecogStatus recogStatus);

            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr QISRGetResult(string sessionID, out RecogStatus rsltStatus, int waitTime, out int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern int QISRGetParam(string sessionID, string paramName, StringBuilder paramValue, ref uint valueLen);

            [DllImport(MSCDLL_PATH)]
            public static extern int QISRSessionEnd(string sessionID, string hints);



            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr QTTSSessionBegin(string paramValue, out int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern IntPtr QTTSAudioGet(string sessionID, out uint audioLen, out int synthStatus, out int errorCode);

            [DllImport(MSCDLL_PATH)]
            public static extern int QTTSGetParam(string sessionID, string paramName, StringBuilder paramValue, ref uint valueLen);

            [DllImport(MSCDLL_PATH)]
            public static extern int QTTSTextPut(string sessionID, string textString, uint textLen, string param);

            [DllImport(MSCDLL_PATH)]
            public static extern int QTTSSessionEnd(string sessionID, string hints);
        }
    }

    public class MSPLOG
    {
        public MSPLOG()
        {

        }

        /// <summary>
        /// The object argument is ignored and nothing is logged. The method only casts errorCode to
        /// MSPErrorCode and returns true for MSP_SUCCESS and false for any other code.
        /// </summary>
        public static bool Debug(object o, int errorCode)
        {
            MSPErrorCode err = (MSPErrorCode)errorCode;
            if (err == MSPErrorCode.MSP_SUCCESS)
            {
                return true;
            }
            return false;
        }
    }
}
