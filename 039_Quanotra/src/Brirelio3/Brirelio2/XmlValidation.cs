using Quanotra.Common.Support;

namespace Quanotra.Brirelio2
{
	/// <summary>
	/// The bar code reads the same ELM 3.0 declaration as the other commands, so it is checked
	/// against the engine's schemas.
	/// </summary>
	public static class XmlValidation
	{
		public static XmlValidator BuildXmlValidator()
		{
			return Quanotra.Brirelio3.Engine.XmlValidation.BuildXmlValidator();
		}
	}
}
