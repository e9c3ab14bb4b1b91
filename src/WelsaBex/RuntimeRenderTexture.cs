/*
 * Creates and owns a RenderTexture sized from a width and height, given either directly or as a
 * two-part string. The previous texture is destroyed whenever a new one is made or the component
 * is destroyed.
 */
using UnityEngine;
using DraveRix;
using System;

namespace WelsaBex
{
        public class RuntimeRenderTexture : VeldeTorSerializeBaseV2
        {
                public RenderTexture RenderTex {
                        get;
                        private set;
                }

                public Texture Tex {
                        get {
                                return RenderTex;
                        }
                }

                public void GenRenderTextureWithCommaSplit(string sizeString)
                {
                        GenRenderTexture (Utils.SeperateArgsWithComma (sizeString));
                }

                public void GenRenderTextureWithColonSplit(string sizeString)
                {
                        GenRenderTexture (Utils.SeperateArgsWithColon(sizeString));
                }
		
		public void GenRenderTextureWithAsteriskSplit(string sizeString)
                {
                        GenRenderTexture (Utils.SeperateArgsWithAsterisk(sizeString));
                }

                /// <summary>
                /// Anything other than exactly two numeric pieces is logged rather than thrown.
                /// Because parsing runs before disposal, the old texture survives a bad string. For
                /// example, the pieces "512" and "256" give a 512x256 texture.
                /// </summary>
                private void GenRenderTexture(string[] sizeStr)
                {
                        try {
                                if (sizeStr == null || sizeStr.Length != 2) {
                                        throw new Exception ("Illegal args");
                                }
                                GenRenderTexture (int.Parse (sizeStr [0]), int.Parse (sizeStr [1]));
                        } catch (Exception ex) {
                                Debug.LogError (ex.ToString ());
                        }
                }

                public void GenRenderTexture(int width, int height)
                {
                        DisposeOldRenderTexture ();
                        // The 24 is the depth buffer bit count; Tex exposes this same object as a
                        // plain Texture.
                        RenderTex = new RenderTexture (width, height, 24);
                }

                private void DisposeOldRenderTexture()
                {
                        if (RenderTex != null) {
                                // The true argument also allows destroying asset-backed objects.
                                DestroyImmediate (RenderTex, true);
                        }
                }

                void OnDestroy ()
                {
                        DisposeOldRenderTexture ();
                }
        }
}
