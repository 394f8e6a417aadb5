namespace Quanotra.XGen
{
	/// <summary>
	/// What the wait form tells the user the program is doing.
	/// </summary>
	internal enum WaitOperation
	{
		Processing,
		Uploading,
	}
}
