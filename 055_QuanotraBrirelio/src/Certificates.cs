/*
 * Loads certificates embedded in the assembly into Windows certificate stores and hands out WSE
 * X509 tokens built from them. The static constructor picks the resource prefix and PKCS#12
 * password from the OperatingMode setting. Any value other than "Test" or "Prod" throws, so first
 * use of the class fails. InstallCertificates must succeed before the token getters are used,
 * since it alone fills the two static fields they wrap. InstallRootCertificationAuthority installs
 * the CA certificate on its own, sharing only the prefix.
 */
namespace Quanotra.Brirelio
{
	using Microsoft.Web.Services3;
	using Microsoft.Web.Services3.Security.X509;
	using System.Security.Cryptography.X509Certificates;
	using System.IO;
	using System.Reflection;
	using System.Diagnostics;
	using System.Security.Cryptography;
	using Microsoft.Web.Services3.Security.Tokens;

	public static class Certificates
	{

		private static readonly string CertificateResourcePrefix;
		private static readonly string CertificateInstallPassword;
		private static X509Certificate2 signingCertificate;
		private static X509Certificate2 encryptionCertificate;

		static Certificates()
		{
			string operatingMode = Properties.Settings.Default.OperatingMode;
			switch (operatingMode)
			{
				case "Test":
					CertificateResourcePrefix = "Quanotra.Brirelio.Resources.Test.";
					CertificateInstallPassword = "<test-certificate-password>";
					break;
				case "Prod":
					CertificateResourcePrefix = "Quanotra.Brirelio.Resources.Prod.";
					CertificateInstallPassword = "<prod-certificate-password>";
					break;
				default:
					throw new System.InvalidOperationException("Invalid operating mode");
			}
		}

		public static bool InstallCertificates()
		{
			try
			{
				X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadWrite);

				// PersistKeySet keeps the private key in the key container after this object is
				// gone, so the stored certificate can still sign.
				X509Certificate2 signingCertificate = new X509Certificate2(ReadCertificate(CertificateResourcePrefix + "sender.p12"), CertificateInstallPassword, X509KeyStorageFlags.PersistKeySet);
				store.Add(signingCertificate);
				X509Certificate2 encryptionCertificate = new X509Certificate2(ReadCertificate(CertificateResourcePrefix + "receiver.crt"));
				store.Add(encryptionCertificate);

				// The certificate must be set as TrustedPeople, in order to make the
				// signature verification to work.
				store.Close();
				// The machine store is first opened read-only, so write access is only tried when
				// the certificate is not already there.
				X509Store trustedStore = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
				trustedStore.Open(OpenFlags.ReadOnly);
				bool contains = trustedStore.Certificates.Contains(encryptionCertificate);
				trustedStore.Close();
				
				if (!contains)
				{
					// Failure to write to the machine store is swallowed here; the method still
					// returns true and sets both fields.
					try
					{
						trustedStore.Open(OpenFlags.ReadWrite);
						trustedStore.Add(encryptionCertificate);
						trustedStore.Close();
					}
					catch (CryptographicException)
					{
						//	Probablement pas de droits suffisants pour installer
						//	le certificat dans le store 'Machine'.
					}
				}

				// The fields change only after both user-store adds succeed; an earlier exception
				// leaves their previous values in place.
				Certificates.signingCertificate = signingCertificate;
				Certificates.encryptionCertificate = encryptionCertificate;
			}
			catch (CryptographicException cex)
			{
				// Only cryptographic failures become a false result; other exceptions propagate to
				// the caller.
				Trace.WriteLine("XGen:InstallCertificates failed");
				Trace.WriteLine(cex.Message);
				return false;
			}
			return true;
		}

		public static bool InstallRootCertificationAuthority()
		{
			try
			{
				X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadWrite);

				X509Certificate2 brirelioCA = new X509Certificate2(ReadCertificate(CertificateResourcePrefix + "brirelioCA.crt"));
				store.Add(brirelioCA);

				store.Close();
				X509Store machineStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
				machineStore.Open(OpenFlags.ReadOnly);
				bool contains = machineStore.Certificates.Contains(brirelioCA);
				machineStore.Close();

				// Unlike InstallCertificates, a failure writing to the machine Root store is not
				// caught separately, so the method returns false even though the CA is already in
				// the user Root store.
				if (!contains)
				{
					machineStore.Open(OpenFlags.ReadWrite);
					machineStore.Add(brirelioCA);
					machineStore.Close();
				}
			}
			catch (CryptographicException cex)
			{
				Trace.WriteLine("XGen:InstallRootCertificationAuthority failed");
				Trace.WriteLine(cex.Message);
				return false;
			}

			return true;
		}

		public static X509SecurityToken GetSigningSecurityToken()
		{
			// Each call builds a new token around the stored certificate; before a successful
			// install the field is still null.
			return new X509SecurityToken(signingCertificate);
		}

		public static X509SecurityToken GetEncryptionSecurityToken()
		{
			return new X509SecurityToken(encryptionCertificate);
		}

		/// <summary>
		/// The resource name is the mode prefix plus the file name, for example
		/// "Quanotra.Brirelio.Resources.Test.sender.p12".
		/// </summary>
		private static byte[] ReadCertificate(string path)
		{
			Assembly assembly = typeof(Certificates).Assembly;
			using (Stream stream = assembly.GetManifestResourceStream(path))
			{
				byte[] bytes = new byte[stream.Length];
				stream.Read(bytes, 0, bytes.Length);
				return bytes;
			}
		}
	}
}
