namespace Quanotra.Brirelio3.Program
{
	/// <summary>
	/// The -language option's values.
	/// </summary>
	public enum Language
	{
		French,
		German,
	}
}
