namespace Quanotra.Brirelio3.Program
{
	/// <summary>
	/// The -command option's values.
	/// </summary>
	public enum Command
	{
		Browse,
		CreateCase,
		BackgroundExecution,
		GenerateSummaryFile,
		GenerateBarCode,
	}

	/// <summary>
	/// The -language option's values.
	/// </summary>
	public enum Language
	{
		French,
		German,
	}

	/// <summary>
	/// The -caseType option's values; createCase turns each into the engine's case type.
	/// </summary>
	public enum CaseType
	{
		EivDeclaration,
		PivDeclaration,
		PivSynchronization,
	}
}
