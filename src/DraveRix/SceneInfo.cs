/*
 * Pairs a scene configuration with a pattern type in one plain object.
 */
using UnityEngine;

namespace DraveRix {
    public class SceneInfo {
        public ARDeviceSceneConfig SceneConfig;
        public PatternType Type;
    }
}
