namespace VeldeTorInterface
{
	/// <summary>
	/// Whether the host is resetting the AR content; SPAgent hands it to content as an int.
	/// </summary>
	public enum ARResetFlag
	{
		NotReset = 0
	}
}
