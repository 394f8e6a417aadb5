/*
 * Picks a decryption method from the stream's header. The first header line names the method and
 * the later lines are its arguments, matching what GenericEncryptor writes.
 */
using Quanotra.Utility.Crypto.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Linq;

namespace Quanotra.Bucket.Crypto
{
	public class GenericDecryptor : IDecryptor
	{
		private readonly string key;

		public GenericDecryptor(string encryptionKey)
		{
			this.key = encryptionKey;
		}

		public IOutputStream DecryptTo(IOutputStream output)
		{
			return new HeaderExtractor (output, this.SelectDecryptor);
		}

		private IOutputStream SelectDecryptor(string header, IOutputStream output)
		{
			// E.g. the header "zero" gives method "zero" and no args, so output is returned
			// unchanged; an unknown or empty name throws.
			var lines = header.Split ('\n');
			var method = lines[0];
			var args = lines.Skip (1).ToArray ();

			switch (method)
			{
				case "zero": return output;
				case "salt-aes":
					var bouncy = new BouncyDecryptor (this.key, args);
					return bouncy.DecryptTo (output);
				default: throw new NotImplementedException ($"No decryptor found for {method}.");
			}
		}
	}
}
