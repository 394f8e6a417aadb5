/*
 * Base for encryptors. EncryptTo builds a header from the method name and the subclass args and
 * hands it to a HeaderInjector over the output. It then lets the subclass wrap that in its
 * encoding stream.
 */
using Quanotra.Utility.Crypto.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Crypto
{
	public abstract class GenericEncryptor : IEncryptor
	{
		private readonly string name;
		protected readonly string key;

		protected abstract IOutputStream CreateStream(IOutputStream output);
		protected abstract string[] GetHeaderArgs();

		public IOutputStream EncryptTo(IOutputStream output)
		{
			return this.CreateStream (new HeaderInjector (output, this.GetHeader ()));
		}

		protected GenericEncryptor(string name, string encryptionKey)
		{
			this.name = name;
			this.key = encryptionKey;
		}

		protected string GetHeader()
		{
			var args = this.GetHeaderArgs ();
			if (args == null || args.Length == 0) return this.name;

			var separator = "\n";
			var body = string.Join (separator, args);
			// E.g. name "salt-aes" with args [s, v] gives "salt-aes\ns\nv".
			return $"{this.name}{separator}{body}";
		}
	}
}
