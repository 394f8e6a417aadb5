/*
 * Converts strings to and from Base64 text for storage. On Windows, Protect encrypts the UTF-8
 * bytes with DPAPI for the current user before encoding, and Unprotect decodes and then decrypts.
 * On other platforms, both methods just encode or decode the bytes. Values must therefore be read
 * back on the same kind of platform, and on Windows by the same user.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Quanotra.Account.Model
{
	public class Protector
	{
		/// <summary>
		/// These bytes must be identical when protecting and unprotecting, or
		/// ProtectedData.Unprotect fails.
		/// </summary>
		private static readonly byte[] additionalEntropy = Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");

		public static string Protect(string data)
		{
			System.Runtime.InteropServices.OSPlatform windows = System.Runtime.InteropServices.OSPlatform.Windows;
			try
			{
				if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(windows))
				{
					var enc = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), additionalEntropy, DataProtectionScope.CurrentUser);
					return Convert.ToBase64String(enc);
				}
				else
				{
					var enc = Encoding.UTF8.GetBytes(data);
					return Convert.ToBase64String(enc);
				}
			}
			catch (CryptographicException)
			{
				throw new CryptographicException("Data was not encrypted.");
			}
		}

		public static string Unprotect(string data)
		{
			System.Runtime.InteropServices.OSPlatform windows = System.Runtime.InteropServices.OSPlatform.Windows;
			try
			{
				if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(windows))
				{
					var dec = ProtectedData.Unprotect(Convert.FromBase64String(data), additionalEntropy, DataProtectionScope.CurrentUser);
					return Encoding.UTF8.GetString(dec);
				}
				else
				{
					// Malformed Base64 throws FormatException here and at the Windows decode, and
					// the catch below does not handle it.
					var dec = Convert.FromBase64String(data);
					return Encoding.UTF8.GetString(dec);
				}
			}
			catch (CryptographicException)
			{
				throw new CryptographicException("Data was not decrypted.");
			}
		}
	}
}
