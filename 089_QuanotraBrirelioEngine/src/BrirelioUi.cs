using System.ComponentModel;


namespace Quanotra.Brirelio.Engine {
	/// <summary>
	/// The Description holds the two-letter language code; keep it in step with each member.
	/// </summary>
	public enum Language
	{
		[Description("fr")]
		French,

		[Description("de")]
		German,

		[Description("it")]
		Italian,

		[Description("en")]
		English,
	}
	
	/// <summary>
	/// Each mode must have a matching registration per version in BrirelioWebServiceContext or Get
	/// throws.
	/// </summary>
	public enum BrirelioMode
	{
		Test,
		ProdTest,
		Production,
	}
	
}
