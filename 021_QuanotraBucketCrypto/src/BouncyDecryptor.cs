/*
 * Decrypts salt-aes data as it is written: bytes sent to the returned stream pass through AES in
 * counter mode and reach the wrapped output as plaintext. The key is rebuilt from the password and
 * the header's salt exactly as the encryptor derived it.
 */
using System.IO;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Quanotra.Bucket.Crypto
{
	public class BouncyDecryptor
	{
		private readonly string key;
		private readonly byte[] salt;
		private readonly byte[] iv;

		/// <summary>
		/// args are the header lines after the method name: the Base64 salt first, then the Base64
		/// IV.
		/// </summary>
		public BouncyDecryptor(string key, string[] args)
		{
			this.salt = System.Convert.FromBase64String (args[0]);
			this.iv = System.Convert.FromBase64String (args[1]);
			this.key = key;
		}

		public IOutputStream DecryptTo(IOutputStream output)
		{
			var stream = Adapter.ToStream (output);
			return Adapter.ToOutput (this.CreateDecoder (stream));
		}

		private Stream CreateDecoder(Stream output)
		{
			var cipher = CipherUtilities.GetCipher ("AES/SIC/PKCS7Padding");
			var generator = new Pkcs5S2ParametersGenerator ();
			generator.Init (
				PbeParametersGenerator.Pkcs5PasswordToBytes (this.key.ToCharArray ()),
				salt,
				10
			);

			var cipherParameters =
				new ParametersWithIV
				(
					new KeyParameter (
						((KeyParameter) generator
							.GenerateDerivedMacParameters (128))
							.GetKey ()),
					iv
				);

			cipher.Init (false, cipherParameters);
			return new CipherStream (output, null, cipher);
		}
	}
}
