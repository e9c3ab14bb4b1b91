/*
 * Provides reference-counted request and release bookkeeping shared by the asset managers.
 * assetsDict maps each path to a count and a multicast delegate of callbacks still waiting for
 * that path. Request counts the caller and always calls LoadAsset. Subclasses report results
 * through LoadCompleted, which invokes the pending callbacks once and then clears them. Release
 * decrements the count, and when it reaches zero calls UnloadAsset and removes the entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraveRix
{
    public class AssetsManagerBase : MonoBehaviour
    {
        public delegate void AssetReadyCallback(AssetReadyCallbackArgs args);

        public class AssetReadyCallbackArgs : System.EventArgs
        {
            public bool IsSuccessed;
            public string Path;
        }

        protected class AssetInfo
        {
            public int ReferenceCount;
            public string AssetPath;
            /// <summary>
            /// Holds only callbacks that have not fired yet; LoadCompleted empties it after each
            /// delivery.
            /// </summary>
            public AssetReadyCallback Callbacks;
        }

        protected Dictionary<string, AssetInfo> assetsDict = new Dictionary<string, AssetInfo>();

        public void Request(string path, AssetReadyCallback callback)
        {
            if (!assetsDict.ContainsKey(path))
            {
                AssetInfo info = new AssetInfo
                    {
                        ReferenceCount = 1,
                        AssetPath = path,
                        Callbacks = callback
                    };
                assetsDict.Add(path, info);
            }
            else
            {
                AssetInfo info = assetsDict[path];
                info.ReferenceCount++;
                info.Callbacks += callback;
            }

            // Called on every request, including repeats, so a cached asset answers the newcomer
            // at once. For example, A loads and is called back, which leaves Callbacks null; B
            // then requests, Callbacks becomes B alone, and only B is notified.
            LoadAsset(path);
        }

        public void Release(string path, AssetReadyCallback callback)
        {
            if (assetsDict.ContainsKey(path))
            {
                AssetInfo info = assetsDict[path];
                // Still decrements when the callback has already fired and been cleared; removing
                // a delegate that is not in the list leaves it unchanged.
                info.ReferenceCount--;
                info.Callbacks -= callback;

                if (info.ReferenceCount <= 0)
                {
                    // Runs before the entry is removed, while the path still counts as requested.
                    UnloadAsset(path);

                    info.Callbacks = null;

                    assetsDict.Remove(path);
                }
            }
            else
            {
                Debug.Log("[unity] Can't found asset in memory : " + path);
            }
        }

        protected void LoadCompleted(AssetReadyCallbackArgs readyArgs, string path)
        {
            // A result that arrives after every requester has released the path is dropped.
            if (!assetsDict.ContainsKey(path))
            {
                return;
            }
            AssetInfo info = assetsDict[path];

            if (info.Callbacks != null)
            {
                info.Callbacks(readyArgs);
            }

            info.Callbacks = null;
        }

        /// <summary>
        /// The default has nothing to load and reports success immediately.
        /// </summary>
        protected virtual void LoadAsset(string path)
        {
            LoadCompleted(new AssetReadyCallbackArgs
                {
                    IsSuccessed = true
                }, path);
        }

        protected virtual void UnloadAsset(string path)
        {
        }
    }
}
