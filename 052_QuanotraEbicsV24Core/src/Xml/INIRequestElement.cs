using Quanotra.Ebics.Core.Configuration;
using System.Linq;

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// INI sends the user's signature public key as zipped order data inside an unsecured request.
	/// </summary>
	public class INIRequestElement : DefaultEbicsRootElement
	{
		private string orderId;
		private UnsecuredRequestElement unsecuredRequest;

		public INIRequestElement(EbicsCoreSession session, string orderId)
			: base(session)
		{
			this.orderId = orderId;
		}

		public void Build()
		{
			var request = new SignaturePubKeyOrderDataElement(Session);
			request.Build();

			// A null order id takes the partner's next id; an empty string is passed through as
			// given.
			unsecuredRequest = new UnsecuredRequestElement(Session, OrderType.INI, orderId == null ? Session.Partner.NextOrderId() : orderId, Quanotra.Ebics.Core.Helpers.Compression.Zip(request.GetXmlPayload()));
			unsecuredRequest.Build();

			Document = unsecuredRequest.Document;
		}

	    public override void Validate ()
	    {
	        unsecuredRequest.Validate();
	    }
    }
}
