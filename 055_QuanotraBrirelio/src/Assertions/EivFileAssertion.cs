/*
 * Adds a filter to outgoing client messages only. The filter passes each envelope to
 * TransferEngine and, when a filename was given, saves it to that file. The three other pipelines
 * get null, so they run no filter here.
 */
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Design;

namespace Quanotra.Brirelio.Assertions
{
	class EivFileAssertion : PolicyAssertion
	{
		public EivFileAssertion(string filename)
		{
			this.filename = filename;
		}
		public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
		{
			return null;
		}

		public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
		{
			return new EivFilter(this.filename);
		}

		public override SoapFilter CreateServiceInputFilter(FilterCreationContext context)
		{
			return null;
		}

		public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context)
		{
			return null;
		}

		class EivFilter : SoapFilter
		{
			public EivFilter(string filename)
			{
				this.filename = filename;
			}

			public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
			{
				TransferEngine.RecordSoapOutput(envelope);
				// A null or empty filename skips saving, but the envelope is still recorded; each
				// later message overwrites the saved file.
				if (!string.IsNullOrEmpty(this.filename))
				{
					envelope.Save(this.filename);
				}
				// Continue lets the message go on to be sent.
				return SoapFilterResult.Continue;
			}

			readonly string filename;
		}


		readonly string filename;
	}
}
