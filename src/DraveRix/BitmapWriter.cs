using System.IO;
using System.Threading;

namespace DraveRix{

	/// <summary>
	/// Saves base64 RGB24 pixels (rows from the top) as a 24-bit BMP file on a worker thread. Poll
	/// IsWriting until it is false, then read IsSaveSuccessed.
	/// </summary>
	public class BitmapWriter{
		private volatile bool isWriting;
		private volatile bool isSaveSuccessed;

		public bool IsWriting{
			get{ return isWriting; }
		}

		public bool IsSaveSuccessed{
			get{ return isSaveSuccessed; }
		}

		public void Save(string imageBase64, int width, int height, string path){
			isWriting = true;
			isSaveSuccessed = false;
			new Thread(() => {
				try{
					isSaveSuccessed = Write(System.Convert.FromBase64String(imageBase64), width, height, path);
				}
				catch(System.Exception e){
					UnityEngine.Debug.LogError("BitmapWriter : " + e.Message);
				}
				isWriting = false;
			}).Start();
		}

		private static bool Write(byte[] pixels, int width, int height, string path){
			if(width <= 0 || height <= 0 || pixels.Length != width * height * 3){
				return false;
			}

			// rows are padded to 4 bytes and stored from the bottom, each pixel as blue, green, red
			int rowSize = (width * 3 + 3) / 4 * 4;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			using(BinaryWriter writer = new BinaryWriter(File.Create(path))){
				writer.Write((byte)'B');
				writer.Write((byte)'M');
				writer.Write(54 + rowSize * height);	// file size
				writer.Write(0);						// reserved
				writer.Write(54);						// pixel data offset
				writer.Write(40);						// info header size
				writer.Write(width);
				writer.Write(height);
				writer.Write((short)1);					// planes
				writer.Write((short)24);				// bits per pixel
				writer.Write(0);						// no compression
				writer.Write(rowSize * height);
				writer.Write(2835);						// 72 dpi
				writer.Write(2835);
				writer.Write(0);
				writer.Write(0);

				byte[] row = new byte[rowSize];
				for(int y = height - 1; y >= 0; y--){
					for(int x = 0; x < width; x++){
						int src = (y * width + x) * 3;
						row[x * 3] = pixels[src + 2];
						row[x * 3 + 1] = pixels[src + 1];
						row[x * 3 + 2] = pixels[src];
					}
					writer.Write(row);
				}
			}
			return true;
		}
	}
}
