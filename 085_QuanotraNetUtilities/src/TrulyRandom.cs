using System.Security.Cryptography;

namespace Quanotra.Net.Utilities;

/// <summary>
/// Random bytes from the system's cryptographic generator.
/// </summary>
public static class TrulyRandom
{
    public static byte[] GetBytes(int count) => RandomNumberGenerator.GetBytes(count);
}
