/*
 * On Awake, initializes the AR builder with the inspector-set key, then builds, logging an error
 * on failure.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyARLauncher : MonoBehaviour
    {
        public string AppKey;

        void Awake()
        {
            ARBuilder.Instance.InitializeEasyAR(AppKey);
            if (!ARBuilder.Instance.EasyBuild())
                Debug.LogError("fail to build AR");
        }
    }
}
