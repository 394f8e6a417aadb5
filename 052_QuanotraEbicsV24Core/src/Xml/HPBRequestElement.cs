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
	/// HPB fetches the bank's keys; the request is signed, as it carries no bank key digests.
	/// </summary>
	public class HPBRequestElement : DefaultEbicsRootElement
	{
		public HPBRequestElement(EbicsCoreSession session)
			: base(session)
		{ }

		public virtual void Build()
		{
			var request = new NoPubKeyDigestsRequestElement(Session);
			request.Build();

			var signedInfo = new SignedInfo(Session, request.Digest);
			signedInfo.Build();

			request.AuthSignature = signedInfo.SignatureType;
			// The auth signature is attached before signing, so the signed bytes include the
			// SignedInfo.
			var signatureValue = signedInfo.Sign(request.ToByteArray());
			request.SignatureValue = signatureValue;
			Document = request.Document;
		}
	}
}
