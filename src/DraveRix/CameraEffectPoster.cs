using System;
using UnityEngine;

namespace DraveRix
{
    /// <summary>
    /// Passes each frame through unchanged, then hands the source texture to PostEvent.
    /// </summary>
    public class CameraEffectPoster : MonoBehaviour
    {
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            // Blits before the callback, so whatever the subscriber does to src does not reach
            // this frame's output.
            Graphics.Blit(src, dest);

            //if the input texture is not null,change it in the subscribe function
            if (src != null && this.PostEvent != null)
            {
			    this.PostEvent(src);
            }
        }


        public Func<RenderTexture, bool> PostEvent;
    }
}
