// Stand-in for ZXing's Unity binding, which the ZXing.Net package does not ship: a BarcodeWriter
// that renders to Color32 pixels, black for a set module and white otherwise, rows bottom-up as
// Texture2D.SetPixels32 takes them.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }

    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        private static readonly Color32 Black = new Color32(0, 0, 0, 255);
        private static readonly Color32 White = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            Color32[] pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixels[(height - 1 - y) * width + x] = matrix[x, y] ? Black : White;
                }
            }
            return pixels;
        }
    }
}
