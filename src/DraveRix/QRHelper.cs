/*
 * Encodes text as a QR code with ZXing's BarcodeWriter and returns the pixels as a Color32 array
 * of the requested width and height, with the margin set to zero.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;

namespace DraveRix
{
    public class QRHelper
    {
        public static Color32[] Encode(string textForEncoding, int width, int height)
        {
            var writer = new BarcodeWriter
            {
              Format = BarcodeFormat.QR_CODE,
              Options = new QrCodeEncodingOptions
              {
                Height = height,
                Width = width,
                Margin = 0
              }
            };

            return writer.Write(textForEncoding);
        }
    }
}
