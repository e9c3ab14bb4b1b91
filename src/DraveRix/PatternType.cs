namespace DraveRix{
	/// <summary>
	/// How a scene's patterns are tracked: Const for the built-in scene, Local for the scenes
	/// opened with an invitation code.
	/// </summary>
	public enum PatternType{
		Const,
		Local,
	}
}
