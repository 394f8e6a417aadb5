using System;
using System.Security.Cryptography.X509Certificates;

namespace Quanotra.Brirelio.Net
{
	/// <summary>
	/// The <c>IBrirelioWebServiceContext</c> interface gathers all configuration paramenters
	/// used to define a request.
	/// </summary>
	public interface IBrirelioWebServiceContext
	{
		/// <summary>
		/// Certificates are the client key pair, used to sign and decrypt, and the server public
		/// certificate, used to encrypt and verify.
		/// </summary>
		BrirelioVersion Version
		{
			get;
		}
		Uri Uri
		{
			get;
		}
		X509Certificate2 ClientCertificate
		{
			get;
		}
		X509Certificate2 ServerCertificate
		{
			get;
		}
	}
}
