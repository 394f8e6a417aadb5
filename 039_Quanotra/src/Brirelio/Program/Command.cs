namespace Quanotra.Brirelio.Program
{
	/// <summary>
	/// The -command option; its value is the member name, in any case.
	/// </summary>
	public enum Command
	{
		Browse,
		CreateCase,
		BackgroundExecution,
		GenerateSummaryFile,
		GenerateBarCode,
	}
}
