/*
 * Loads model files asynchronously through ThreeImporter and caches one imported root GameObject
 * per path, handing it to requesters through the base class's callback bookkeeping. The base
 * Request registers the caller and calls LoadAsset. A cached root completes at once. A path with
 * no entry starts the LoadAssetModel coroutine. A path whose entry exists without a root (import
 * still running) does nothing, because the callback the base already holds fires when that
 * coroutine finishes. UnloadAsset, reached when the last reference is released, destroys the root
 * and drops the entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DraveRix
{
    public class AssetModelManager : AssetsManagerBase
    {
        /// <summary>
        /// Set in Awake, so it stays null until this component has awoken; a later Awake on another
        /// instance replaces it.
        /// </summary>
        private static AssetModelManager s_Instance;

        public static AssetModelManager Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// ModelRoot is the cached root itself, so every requester of a path gets the same object,
        /// which is destroyed when the last one releases it.
        /// </summary>
        public class ModelReadyCallbackArgs : AssetReadyCallbackArgs
        {
            public GameObject ModelRoot;
        }

        /// <summary>
        /// One entry per path in modelDict; Origin stays null while the import is pending.
        /// </summary>
        private class ModelInfo
        {
            public string Path;
            public GameObject Origin;
        }

        /// <summary>
        /// Compared against the lower-cased extension, so ".SPM" also matches.
        /// </summary>
        private static readonly string VeldeTor_Model_Extension = ".spm";
        private Dictionary<string, ModelInfo> modelDict = new Dictionary<string, ModelInfo>();

        private void Awake()
        {
            s_Instance = this;
        }

        protected override void LoadAsset(string path)
        {
            if (modelDict.ContainsKey(path) && modelDict[path].Origin != null)
            {
                LoadCompleted(new ModelReadyCallbackArgs
                    {
                        IsSuccessed = true,
                        Path = path,
                        ModelRoot = modelDict[path].Origin
                    }, path);
            }
            else
            {
                // An entry without a root means an import is in flight; starting another would
                // make modelDict.Add throw on the duplicate key.
                if (!modelDict.ContainsKey(path))
                {
                    StartCoroutine(LoadAssetModel(path));
                }
            }
        }

        protected override void UnloadAsset(string path)
        {
            if (modelDict.ContainsKey(path))
            {
                if (modelDict[path].Origin != null)
                {
                    Destroy(modelDict[path].Origin);
                }
                modelDict.Remove(path);
            }
        }

        private IEnumerator LoadAssetModel(string path)
        {
            ModelInfo modelInfo = new ModelInfo
                {
                    Path = path
                };
            // The entry is added before the first yield, so repeat requests during the import find
            // it and wait instead of importing again.
            modelDict.Add(path, modelInfo);
            
            // A path without an extension yields an empty string and falls to the failure branch.
            string modelExtension = Path.GetExtension(path).ToLower();
            
            if (modelExtension.Equals(VeldeTor_Model_Extension))
            {
                var request = ThreeImporter.importAsync(path);
                while (!request.isDone)
                {
                    // Polls the import request once per frame until it reports done.
                    yield return 0;
                }

                // If every requester released the path while importing (even if it was requested
                // again since), the entry is gone and the root, tracked nowhere, is destroyed.
                if (!modelDict.ContainsValue(modelInfo))
                {
                    if (request.threeGameObject != null)
                    {
                        Destroy(request.threeGameObject);
                    }
                    yield break;
                }

                if (request.threeGameObject != null)
                {
                    if (Config.EnableDebugLog())
                    {
                        Debug.Log(string.Format("[Unity] Load model successed : {0}", path));
                    }

                    modelInfo.Origin = request.threeGameObject;
                    // Hides the cached original from the hierarchy; it is only handed out through
                    // callbacks.
                    modelInfo.Origin.hideFlags = HideFlags.HideInHierarchy;

                    LoadCompleted(new ModelReadyCallbackArgs
                        {
                            IsSuccessed = true,
                            Path = path,
                            ModelRoot = modelInfo.Origin
                        }, path);
                }
                else
                {
                    if (Config.EnableDebugError())
                    {
                        Debug.LogError(string.Format("[Unity] Load model failed : {0}", path));
                    }

                    // A failed import drops its entry, so a later request for this path starts a
                    // new load.
                    modelDict.Remove(path);
                    LoadCompleted(new ModelReadyCallbackArgs
                        {
                            Path = path
                        }, path);
                }
            }
            else
            {
                // Unsupported extensions drop the entry and report failure; IsSuccessed keeps its
                // default false and ModelRoot stays null.
                modelDict.Remove(path);
                LoadCompleted(new ModelReadyCallbackArgs
                    {
                        Path = path
                    }, path);
            }
        }
    }
}
