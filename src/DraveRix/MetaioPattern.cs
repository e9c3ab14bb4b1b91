namespace DraveRix{

	/// <summary>
	/// An image target: Path is its image file, Size its size in the scene, Thresh the tracking
	/// similarity threshold, Width and Height the image size in pixels.
	/// </summary>
	public class MetaioPattern{
		public string Id;
		public string Path;
		public float Size;
		public float Thresh;
		public int Width;
		public int Height;
	}
}
