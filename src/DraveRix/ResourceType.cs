namespace DraveRix
{
	/// <summary>
	/// Kind of a resource or node in a scene config; ResourceTypeHelper maps it to and from the
	/// config's type strings.
	/// </summary>
	public enum ResourceType
	{
		DataSet,
		MetaioDataSet,
		EasyARDataSet,
		Video,
		Model3D,
		AssetBundle,
		Image,
		Audio,
		Text,
		Button,
		Unknown,
	}
}
