/*
 * Loads textures with Unity's WWW class and caches one Texture per path, using the same request,
 * wait and release scheme as the model manager. texturesDict holds a TextureInfo whose Tex is null
 * while its download is pending. LoadAsset answers from the cache, starts LoadTextureFromFile only
 * when the path has no entry, and otherwise leaves the registered callback to fire when the
 * download finishes. A failed download removes its entry and reports failure, so the next request
 * retries. UnloadAsset destroys the texture with DestroyImmediate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DraveRix
{
    public class AssetTextureManager : AssetsManagerBase
    {
        public class TextureReadyCallbackArgs : AssetReadyCallbackArgs
        {
            public Texture Tex;
        }

        private class TextureInfo
        {
            public string Path;
            public Texture Tex;
        }

        private static AssetTextureManager s_Instance;

        public static AssetTextureManager Instance
        {
            get { return s_Instance; }
        }

        private Dictionary<string, TextureInfo> texturesDict = new Dictionary<string, TextureInfo>();

        private void Awake()
        {
            s_Instance = this;
        }

        protected override void LoadAsset(string path)
        {
            if (texturesDict.ContainsKey(path) && texturesDict[path].Tex != null)
            {
                LoadCompleted(new TextureReadyCallbackArgs
                    {
                        IsSuccessed = true,
                        Path = path,
                        Tex = texturesDict[path].Tex
                    }, path);
            }
            else
            {
                if (!texturesDict.ContainsKey(path))
                {
                    // Only started when no entry exists; an entry with a null Tex is a download
                    // already in progress.
                    StartCoroutine(LoadTextureFromFile(path));
                }
            }
        }

        protected override void UnloadAsset(string path)
        {
            if (texturesDict.ContainsKey(path))
            {
                if (texturesDict[path].Tex != null)
                {
                    DestroyImmediate(texturesDict[path].Tex);
                }

                texturesDict.Remove(path);
            }
        }

        private IEnumerator LoadTextureFromFile(string path)
        {
            // The using block disposes the WWW object when the coroutine ends, including through
            // the early yield break.
            using (WWW www = new WWW(path))
            {
                TextureInfo info = new TextureInfo
                    {
                        Path = path
                    };
                // Registered before yielding, so requests made during the download wait on this
                // load instead of starting another.
                texturesDict.Add(path, info);
                // Suspends the coroutine until the WWW download has finished or failed.
                yield return www;

                // If every requester released the path while downloading (even if it was requested
                // again since), the result is thrown away and the pending entry dropped, so a later
                // request starts a fresh load.
                if (!assetsDict.ContainsKey(path) || !texturesDict.ContainsValue(info))
                {
                    // Only removes the entry if it is still this load's own; otherwise a newer
                    // entry for the same path belongs to a later load and must stay.
                    if (texturesDict.ContainsValue(info))
                    {
                        texturesDict.Remove(path);
                    }
                    yield break;
                }

                if (www.error == null)
                {
                    // The texture is cached only after a download without error.
                    info.Tex = www.texture;

                    LoadCompleted(new TextureReadyCallbackArgs
                        {
                            IsSuccessed = true,
                            Path = path,
                            Tex = info.Tex
                        }, path);
                }
                else
                {
                    if (texturesDict.ContainsKey(path))
                    {
                        texturesDict.Remove(path);
                    }
                    LoadCompleted(new TextureReadyCallbackArgs
                        {
                            Path = path
                        }, path);
                }
            }
        }
    }
}
