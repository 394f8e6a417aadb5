#if H003
using Quanotra.Ebics.V24.Core.Xml.Sig;
#endif

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// HIA sends the user's authentication and encryption public keys as zipped order data inside
	/// an unsecured request.
	/// </summary>
	public class HIARequestElement : DefaultEbicsRootElement
	{
		private string orderId;
		private UnsecuredRequestElement unsecuredRequest;

		public HIARequestElement (EbicsCoreSession session, string orderId)
			: base(session)
		{
			this.orderId = orderId;
		}

		public void Build()
		{
			var request = new HIARequestOrderDataElement(Session);
			request.Build();

			// A null order id takes the partner's next id; an empty string is passed through as
			// given.
			unsecuredRequest = new UnsecuredRequestElement(Session, OrderType.HIA, orderId == null ? Session.Partner.NextOrderId() : orderId, Quanotra.Ebics.Core.Helpers.Compression.Zip(request.GetXmlPayload()));
			unsecuredRequest.Build();

			Document = unsecuredRequest.Document;
		}

		public override void Validate()
		{
			unsecuredRequest.Validate();
		}
	}
}
