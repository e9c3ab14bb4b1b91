/*
 * Counts, for one mip level of a texture, how many pixels lie above the threshold in each of the
 * red, green, blue and alpha channels, and how many do not. It also saves and reads the mip level
 * and thresholds through the base serializer. Assigning any of the three texture properties stores
 * the texture and recounts at once: the counters are zeroed, the texture is copied into a readable
 * ARGB32 Texture2D, each pixel of the chosen level is classified, and the copy is destroyed.
 * Thresholds and MipmapLevel are read only at that moment, so set them before the texture.
 * Changing them later leaves the counts unchanged until a texture is assigned again.
 */
using UnityEngine;

namespace WelsaBex
{
    public class TextureInfo : VeldeTorSerializeBaseV2
    {
        #region fields
        /// <summary>
        /// These keys are shared by SaveFields and ReadFields, so both sides read and write the
        /// same names.
        /// </summary>
        private static readonly string Mipmap_Level_Save_Key = "MipmapLevel";
        private static readonly string Red_Threshold_Save_Key = "RedThreshold";
        private static readonly string Green_Threshold_Save_Key = "GreenThreshold";
        private static readonly string Blue_Threshold_Save_Key = "BlueThreshold";
        private static readonly string Alpha_Threshold_Save_Key = "AlphaThreshold";
        #endregion
        #region constructors
        public TextureInfo()
        {
        }
        #endregion
        #region properties
        private Texture m_Texture;
        /// <summary>
        /// Get or set the target texture.
        /// </summary>
        public Texture TargetTexture
        {
            get
            {
                return m_Texture;
            }
            set
            {
                m_Texture = value;
                ExtractTextureInfo();
            }
        }

        public Texture2D TargetTexture2D
        {
            get
            {
                // Returns null when the stored texture is of another kind, such as a RenderTexture
                // set through TargetRenderTexture.
                return m_Texture as Texture2D;
            }
            set
            {
                m_Texture = value;
                ExtractTextureInfo();
            }
        }

        public RenderTexture TargetRenderTexture
        {
            get
            {
                return m_Texture as RenderTexture;
            }
            set
            {
                m_Texture = value;
                ExtractTextureInfo();
            }
        }

        public int MipmapLevel { get; set; }

        public float RedThreshold { get; set; }

        public float GreenThreshold { get; set; }

        public float BlueThreshold { get; set; }

        public float AlphaThreshold { get; set; }


        /// <summary>
        /// Write-only shortcut that gives all four channels the same threshold. It does not
        /// recount, so set it before assigning the texture.
        /// </summary>
        public float ColorThreshold
        {
            set
            {
                RedThreshold = value;
                GreenThreshold = value;
                BlueThreshold = value;
                AlphaThreshold = value;
            }
        }

        /// <summary>
        /// Pixel count of the chosen mip level, so each channel's High plus Low equals it. For
        /// example, a 64x64 texture at MipmapLevel 1 gives 32x32 = 1024.
        /// </summary>
        public int PixelsNumber { get; private set; }

        /// <summary>
        /// High counts pixels whose channel value is strictly greater than the threshold. Low
        /// counts all others, including values equal to it.
        /// </summary>
        public int RedHighNumber { get; private set; }

        public int RedLowNumber { get; private set; }

        public int GreenHighNumber { get; private set; }

        public int GreenLowNumber { get; private set; }

        public int BlueHighNumber { get; private set; }

        public int BlueLowNumber { get; private set; }

        public int AlphaHighNumber { get; private set; }

        public int AlphaLowNumber { get; private set; }
        #endregion

        #region event handlers
        public override void SaveFields()
        {
            base.SaveFields();
            AddSerializeVariable(Mipmap_Level_Save_Key, MipmapLevel);
            AddSerializeVariable(Red_Threshold_Save_Key, RedThreshold);
            AddSerializeVariable(Green_Threshold_Save_Key, GreenThreshold);
            AddSerializeVariable(Blue_Threshold_Save_Key, BlueThreshold);
            AddSerializeVariable(Alpha_Threshold_Save_Key, AlphaThreshold);
        }

        /// <summary>
        /// Reads back the keys written by SaveFields. int.Parse and float.Parse throw if a stored
        /// value is not a number in the current culture's format. No recount happens here.
        /// </summary>
        public override void ReadFields()
        {
            base.ReadFields();
            MipmapLevel = int.Parse(GetSerializeVariable(Mipmap_Level_Save_Key));
            RedThreshold = float.Parse(GetSerializeVariable(Red_Threshold_Save_Key));
            GreenThreshold = float.Parse(GetSerializeVariable(Green_Threshold_Save_Key));
            BlueThreshold = float.Parse(GetSerializeVariable(Blue_Threshold_Save_Key));
            AlphaThreshold = float.Parse(GetSerializeVariable(Alpha_Threshold_Save_Key));
        }


        #endregion
        #region methods
        private void ExtractTextureInfo()
        {
            // When the texture is set to null, the reset below is skipped, so the previous counts
            // stay as they were.
            if (m_Texture == null)
            {
                return;
            }
            // The counters must be zeroed first, because ExtractChannelInfo only ever adds to
            // them.
            ResetTextureInfo();

            //create a new tempTexture for copy the texture to get the pixels information
            Texture2D tempTexture2D = GetTexture2DCopyFrom(TargetTexture);

            //read the pixel information
            try
            {
                ExtractPixelsInfo(tempTexture2D);
            }
            finally
            {
                if (tempTexture2D != null)
                {
                    // The copy is a native Unity object and is not freed by garbage collection, so
                    // it is destroyed once counted, or when counting fails.
                    Object.Destroy(tempTexture2D);
                }
            }
                     
        }

        private void ResetTextureInfo()
        {
            this.PixelsNumber = 0;
            this.RedHighNumber = 0;
            this.RedLowNumber = 0;
            this.GreenHighNumber = 0;
            this.GreenLowNumber = 0;
            this.BlueHighNumber = 0;
            this.BlueLowNumber = 0;
            this.AlphaHighNumber = 0;
            this.AlphaLowNumber = 0;
        }

        private Texture2D GetTexture2DCopyFrom(Texture target)
        {
            //Texture2D is created as ARGB32 so that every channel can be read
            Texture2D temTex2D = new Texture2D(target.width, target.height, TextureFormat.ARGB32, true);
            if (target is Texture2D)
            {
                Color[] temColors = (target as Texture2D).GetPixels();
                // SetPixels fills only level 0. Apply then uploads it and, by default, rebuilds
                // the lower mip levels from it.
                temTex2D.SetPixels(temColors);
                temTex2D.Apply();
            }
            else if (target is RenderTexture)
            {
                // ReadPixels copies from whichever RenderTexture is active. The target is made
                // active for the read, and the previous active texture is restored afterwards.
                RenderTexture saveActive = RenderTexture.active;
                RenderTexture.active = target as RenderTexture;
                temTex2D.ReadPixels(new Rect(0, 0, temTex2D.width, temTex2D.height), 0, 0);
                temTex2D.Apply();
                RenderTexture.active = saveActive;
            }
            // A Texture that is neither a Texture2D nor a RenderTexture skips both branches, and
            // the copy is returned as created.
            return temTex2D;
        }

        private void ExtractPixelsInfo(Texture2D tex)
        {
            // Only the chosen level is read. For example, a 256x128 copy at level 2 yields 64x32 =
            // 2048 colours.
            Color[] colors = tex.GetPixels(MipmapLevel);
            PixelsNumber = colors.Length;

            foreach (Color c in colors)
            {
                ExtractChannelInfo(c);
            }

        }

        private void ExtractChannelInfo(Color color)
        {
            // Each channel is judged on its own, so one pixel adds exactly one to each of the four
            // High/Low pairs. For example, with every threshold at 0.5, colour (0.8, 0.5, 0.2, 1)
            // counts as red high, green low (equal is not above), blue low and alpha high.
            if (color.r > RedThreshold)
            {
                RedHighNumber = RedHighNumber + 1;
            }
            else
            {
                RedLowNumber = RedLowNumber + 1;
            }

            if (color.g > GreenThreshold)
            {
                GreenHighNumber = GreenHighNumber + 1;
            }
            else
            {
                GreenLowNumber = GreenLowNumber + 1;
            }

            if (color.b > BlueThreshold)
            {
                BlueHighNumber = BlueHighNumber + 1;
            }
            else
            {
                BlueLowNumber = BlueLowNumber + 1;
            }

            if (color.a > AlphaThreshold)
            {
                AlphaHighNumber = AlphaHighNumber + 1;
            }
            else
            {
                AlphaLowNumber = AlphaLowNumber + 1;
            }
        }
        #endregion
    }
}
