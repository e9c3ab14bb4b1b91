namespace DraveRix{

	/// <summary>
	/// A pattern found by visual search: its image as base64 RGB24 pixels, WidthPX by HeightPX, and
	/// the Path where that image is kept.
	/// </summary>
	public class MetaioCloudPattern{
		public string Id;
		public string Path;
		public string ImageBase64;
		public int WidthPX;
		public int HeightPX;
	}
}
