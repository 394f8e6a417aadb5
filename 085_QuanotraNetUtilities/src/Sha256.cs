using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Quanotra.Net.Utilities;

/// <summary>
/// SHA-256 of UTF-8 text.
/// </summary>
public static class Sha256
{
    public static byte[] ComputeHash(string text) => SHA256.HashData(Encoding.UTF8.GetBytes(text));

    /// <summary>
    /// Hashes the texts joined by a NUL character, so that ("ab", "c") and ("a", "bc") differ.
    /// </summary>
    public static byte[] ComputeHash(IEnumerable<string> texts) => ComputeHash(string.Join('\0', texts));

    public static string ToHex(byte[] hash) => Convert.ToHexStringLower(hash);
}
