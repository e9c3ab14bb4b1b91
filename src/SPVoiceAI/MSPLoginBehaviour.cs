/*
 * Logs in to the native speech library with the app-id config string when enabled and logs out
 * when disabled. MSPLOG.Debug only tests the returned codes, so a failure goes unreported.
 */
using IFlySDK;
using UnityEngine;

namespace SPVoiceAI
{
    //科大讯飞的AppId
    public class MSPLoginBehaviour : MonoBehaviour
    {
        public const string AppId = "appid = YOUR_APP_ID";
        int spinVoiceCode;


        void OnEnable()
        {
            spinVoiceCode = MSCDLL.MSPLogin(null, null, AppId);
            MSPLOG.Debug("MSPLogin", spinVoiceCode);
        }

        void OnDisable()
        {
            spinVoiceCode = MSCDLL.MSPLogout();
            MSPLOG.Debug("MSPLogout", spinVoiceCode);
        }
    }
}
