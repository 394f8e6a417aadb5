using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Design;

namespace Quanotra.Brirelio.Assertions
{
	/// <summary>
	/// Mutual certificate assertion which secures outgoing client messages
	/// only when enabled, and applies no security to incoming messages.
	/// </summary>
	public class CustomSecurityPolicyAssertion : MutualCertificate10Assertion
	{
		readonly bool outputSecEnabled;
		
		public CustomSecurityPolicyAssertion(bool outputSecEnabled)
		{
			this.outputSecEnabled = outputSecEnabled;
		}

		public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
		{
			if (this.outputSecEnabled)
			{
				return base.CreateClientOutputFilter(context);
			}
			// Returning null adds no client output filter, so requests go out without this
			// assertion's security; the flag is readonly and fixed at construction.
			return null;
		}

		public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
		{
			return null;
		}
	}
}
