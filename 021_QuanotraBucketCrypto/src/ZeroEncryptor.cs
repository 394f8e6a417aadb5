/*
 * Passes data through unencrypted, writing a header of just "zero" so GenericDecryptor also passes
 * the rest through.
 */
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Crypto
{
	public class ZeroEncryptor : GenericEncryptor
	{
		public ZeroEncryptor()
			: base ("zero", "") { }

		protected override IOutputStream CreateStream(IOutputStream output)
		{
			return output;
		}

		protected override string[] GetHeaderArgs()
		{
			return null;
		}
	}
}
