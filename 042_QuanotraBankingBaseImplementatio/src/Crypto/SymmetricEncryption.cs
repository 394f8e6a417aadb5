/*
 * Encrypts strings to bytes and back with AES, placing the random IV in front of the ciphertext.
 * The short overloads decode a Base64 key and fix 32-byte keys, CBC mode and PKCS7 padding. The
 * derived-key pair turns a password into key bytes with Rfc2898DeriveBytes and a random salt,
 * which is stored ahead of the IV. Decryption must therefore use the same sizes and iteration
 * count as encryption.
 */
using Quanotra.Banking.Base.Crypto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
	internal class SymmetricEncryption : ISymmetricEncryption
	{
		/// <summary>
		/// KeySize and IvSize count bytes, but BlockSize counts bits, so 128 matches the 16-byte
		/// IV.
		/// </summary>
		private const int KeySize = 32;
		private const int IvSize = 16;
		private const int BlockSize = 128;
		private const int DerivationIterations = 1000;

		public byte[] EncryptText(string plainText, string encryptionKey)
		{
			// The Base64 key must decode to exactly 32 bytes; otherwise the core overload throws
			// ArgumentException.
			return EncryptText(plainText, Convert.FromBase64String(encryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
		}

		public string DecryptBytes(byte[] encryptedBytes, string encryptionKey)
		{
			return DecryptBytes(encryptedBytes, Convert.FromBase64String(encryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
		}

		public byte[] EncryptText(string plainText, ISecurityInfo securityInfo)
		{
			return EncryptText(plainText, Convert.FromBase64String(securityInfo.EncryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
		}

		public string DecryptBytes(byte[] encryptedBytes, ISecurityInfo securityInfo)
		{
			return DecryptBytes(encryptedBytes, Convert.FromBase64String(securityInfo.EncryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
		}

		public byte[] EncryptTextWithDerivedKey(string plainText, string key, int keySize, int ivSize, int blockSize, CipherMode cipherMode, PaddingMode paddingMode, int derivationIterations)
		{
			// The salt is as long as the key, so the output is laid out as salt, IV, ciphertext.
			// For example, 5 plaintext bytes give 32 + 16 + 16 = 64 bytes.
			byte[] keySalt = GenerateRandomBytes(keySize);
			using var rfc = new Rfc2898DeriveBytes(key, keySalt, derivationIterations);
			byte[] keyBytes = rfc.GetBytes(keySize);
			return Enumerable.Concat(keySalt, EncryptText(plainText, keyBytes, keySize, ivSize, blockSize, cipherMode, paddingMode)).ToArray();
		}

		public byte[] EncryptText(string plainText, byte[] keyBytes, int keySize, int ivSize, int blockSize, CipherMode cipherMode, PaddingMode paddingMode)
		{
			if (keyBytes.Length != keySize)
			{
				throw new ArgumentException($"Should have a length of {keySize} bytes", nameof(keyBytes));
			}
			// A fresh IV on each call makes equal plaintexts encrypt to different bytes. The IV is
			// placed in front of the result so that decryption can recover it.
			byte[] ivBytes = GenerateRandomBytes(ivSize);

			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			using Aes aes = Aes.Create();
			aes.BlockSize = blockSize;
			aes.Mode = cipherMode;
			aes.Padding = paddingMode;

			using ICryptoTransform transform = aes.CreateEncryptor(keyBytes, ivBytes);
			using var memoryStream = new MemoryStream();
			using var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			// Writes the padded last block. Without this call, 5 input bytes would leave the
			// memory stream empty instead of holding 16 bytes.
			cryptoStream.FlushFinalBlock();
			byte[] result = Enumerable.Concat(ivBytes, memoryStream.ToArray()).ToArray();

			memoryStream.Dispose();
			cryptoStream.Dispose();
			return result;
		}

		public string DecryptBytesWithDerivedKey(byte[] encryptedBytes, string key, int keySize, int ivSize, int blockSize, CipherMode cipherMode, PaddingMode paddingMode, int derivationIterations)
		{
			byte[] sourceAsBytes = encryptedBytes;
			// The first keySize bytes are the salt from EncryptTextWithDerivedKey, and the rest is
			// the IV plus the ciphertext.
			var keySalt = sourceAsBytes.Take(keySize).ToArray();
			var currentBytes = sourceAsBytes.Skip(keySize).Take(sourceAsBytes.Length - keySize).ToArray();

			using var rfc = new Rfc2898DeriveBytes(key, keySalt, derivationIterations);
			byte[] keyBytes = rfc.GetBytes(keySize);
			return DecryptBytes(currentBytes, keyBytes, keySize, ivSize, blockSize, cipherMode, paddingMode);
		}

		public string DecryptBytes(byte[] encryptedBytes, byte[] keyBytes, int keySize, int ivSize, int blockSize, CipherMode cipherMode, PaddingMode paddingMode)
		{
			if (keyBytes.Length != keySize)
			{
				throw new ArgumentException($"Should have a length of {keySize} bytes", nameof(keyBytes));
			}

			byte[] encryptedBytes_ = encryptedBytes;
			byte[] ivBytes = encryptedBytes_.Take(ivSize).ToArray();
			byte[] cipherBytes = encryptedBytes_.Skip(ivSize).Take(encryptedBytes.Length - ivSize).ToArray();

			using Aes aes = Aes.Create();
			aes.BlockSize = blockSize;
			aes.Mode = cipherMode;
			aes.Padding = paddingMode;

			using ICryptoTransform transform = aes.CreateDecryptor(keyBytes, ivBytes);
			using var memoryStream = new MemoryStream(cipherBytes);
			using var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read);
			using var outputStream = new MemoryStream();
			// Reading to the end removes the padding. A wrong key or altered bytes usually fail
			// here with a CryptographicException.
			cryptoStream.CopyTo(outputStream);
			byte[] decryptedBytes = outputStream.ToArray();
			return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedBytes.Length);
		}

		private byte[] GenerateRandomBytes(int length)
		{
			// Uses the cryptographic random generator for both IVs and salts.
			byte[] ivBytes = new byte[length];
			using RandomNumberGenerator random = RandomNumberGenerator.Create();
			random.GetBytes(ivBytes);
			return ivBytes;
		}
	}
}
