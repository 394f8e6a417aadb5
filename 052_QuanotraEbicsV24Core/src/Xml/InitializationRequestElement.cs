using Quanotra.Ebics.Core.Exceptions;
#if H003
using Quanotra.Ebics.V24.Core.Xml.Sig;
#endif
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.Text;
using CC = Quanotra.Ebics.Core.Certificates;

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// Base for transaction initialization requests: subclasses fill Document in
	/// BuildInitialization, and this class signs it. A fresh nonce is generated per instance.
	/// </summary>
	public abstract class InitializationRequestElement : DefaultEbicsRootElement
	{
		private OrderType type;
		private string name;
		protected byte[] nonce;

		public InitializationRequestElement(EbicsCoreSession session, OrderType type, string name)
			: base(session)
		{
			this.type = type;
			this.name = name;

			this.nonce = Quanotra.Ebics.Core.Helpers.Utils.GenerateNonce();
		}

		public virtual void Build()
		{
			BuildInitialization();

			var signedInfo = new SignedInfo(Session, Digest());
			signedInfo.Build();

			// The document is reloaded as a typed request so the signature element can be
			// attached.
			var request = DeserializeXml<ebicsRequest>(Document);
			request.AuthSignature = signedInfo.SignatureType;

			// Serialized once with the SignedInfo but no value, so the bytes signed next include
			// the SignedInfo.
			Document = SerializeObject(request, "ds");

			var signatureValue = EbicsXmlFactory.CreateSignatureValueType(signedInfo.Sign(ToByteArray()));
			request.AuthSignature.SignatureValue = signatureValue;

			// Serialized again to include the signature value.
			Document = SerializeObject(request, "ds");
		}

		public abstract void BuildInitialization();

		/// <summary>
		/// SHA-256 over the canonized document bytes; the result is 32 bytes.
		/// </summary>
		public byte[] Digest()
		{
			try
			{
				Sha256Digest sha256Digest = new Sha256Digest();

				var digestValue = new byte[sha256Digest.GetDigestSize()];
				var update = Quanotra.Ebics.Core.Helpers.Utils.Canonize(ToByteArray());

				sha256Digest.BlockUpdate(update, 0, update.Length);
				sha256Digest.DoFinal(digestValue, 0);
				sha256Digest.Reset();
				return digestValue;
			}
			catch (Exception ex)
			{
				throw new EbicsException(ex.Message);
			}
		}

		/// <summary>
		/// Input is ASCII hex text, so two characters give one byte, for example "0A1B" gives two
		/// bytes.
		/// </summary>
		protected byte[] DecodeHex(byte[] hex)
		{
			if (hex == null)
			{
				throw new EbicsException("Bank digest is empty, HPB request must be performed before");
			}

			try
			{
				return Quanotra.Ebics.Core.Helpers.Hex.DecodeHex(Encoding.ASCII.GetString(hex).ToCharArray());
			}
			catch (Exception ex)
			{
				throw new EbicsException(ex.Message);
			}
		}

		/// <summary>
		/// RSA PKCS#1 v1.5 encryption of this instance's nonce with the bank's E002 public key.
		/// </summary>
		protected byte[] GenerateTransactionKey()
		{
			try
			{
				RsaKeyParameters publicKey = CC.KeyUtil.ConvertPublicKey(Session.Bank.E002Key);
				var rsa = CipherUtilities.GetCipher("RSA/NONE/PKCS1Padding");
				rsa.Init(true, publicKey);

				return rsa.DoFinal(nonce);
			}
			catch (Exception ex)
			{
				throw new EbicsException(ex.Message);
			}
		}

		public OrderType Type { get { return type; } }
	}
}
