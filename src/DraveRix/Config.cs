using System;

namespace DraveRix
{
    /// <summary>
    /// App-wide switches and addresses. Debug output is on; the scene config address comes from the
    /// SCENE_CONFIG_URL setting, a format whose {0} is the scene id.
    /// </summary>
    public static class Config
    {
        public static bool EnableDebugLog()
        {
            return true;
        }

        public static bool EnableDebugWarning()
        {
            return true;
        }

        public static bool EnableDebugError()
        {
            return true;
        }

        public static string SceneConfigUrl
        {
            get { return Environment.GetEnvironmentVariable("SCENE_CONFIG_URL") ?? "file://./stubs/scenes/{0}.json"; }
        }
    }
}
