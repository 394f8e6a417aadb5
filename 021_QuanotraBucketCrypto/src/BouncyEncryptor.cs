/*
 * Encrypts written data with AES in counter mode under a key derived from a password by PKCS#5 v2
 * with a random salt. GetHeaderArgs draws a fresh salt and IV and returns them Base64-encoded for
 * the header. CreateEncoder reads those same fields, so GetHeaderArgs must run first. The base
 * class ensures this by building the header as an argument before CreateStream is invoked.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.IO;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Crypto
{
	public class BouncyEncryptor : GenericEncryptor
	{
		private byte[] salt;
		private byte[] iv;

		public BouncyEncryptor(string key)
			: base ("salt-aes", key)
		{
		}

		protected override IOutputStream CreateStream(IOutputStream output)
		{
			var stream = Adapter.ToStream (output);
			return Adapter.ToOutput (this.CreateEncoder (stream));
		}

		protected override string[] GetHeaderArgs()
		{
			var random = new SecureRandom ();
			salt = GenerateStrongHash (random);
			iv = GenerateStrongHash (random);

			return new string[]
			{
				System.Convert.ToBase64String (salt, 0, salt.Length),
				System.Convert.ToBase64String (iv, 0, iv.Length),
			};
		}

		protected byte[] GenerateStrongHash(SecureRandom random)
		{
			// 128/8 = 16 bytes, one AES block, used for both the salt and the IV.
			var data = new byte[128/8];
			random.NextBytes (data);
			return data;
		}

		private Stream CreateEncoder(Stream output)
		{
			var cipher = CipherUtilities.GetCipher ("AES/SIC/PKCS7Padding");
			var generator = new Pkcs5S2ParametersGenerator ();
			generator.Init (
				PbeParametersGenerator.Pkcs5PasswordToBytes (this.key.ToCharArray ()),
				salt,
				10
			);

			// GenerateDerivedMacParameters(128) yields a 16-byte key, so the cipher runs as
			// AES-128.
			var cipherParameters =
				new ParametersWithIV
				(
					new KeyParameter (
						((KeyParameter) generator
							.GenerateDerivedMacParameters (128))
							.GetKey ()),
					iv
				);

			cipher.Init (true, cipherParameters);
			return new CipherStream (output, null, cipher);
		}

	}
}
