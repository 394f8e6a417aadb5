/*
 * Stores a password salt and hash as standard base64 strings. Create rejects null arrays, while an
 * empty array yields an empty string.
 */
namespace Quanotra.Auth;

using System;

public sealed record Password(string Salt, string Hash)
{
    public static Password Create(byte[] salt, byte[] hash)
    {
        if (salt == null)
        {
            throw new ArgumentNullException(nameof(salt));
        }

        if (hash == null)
        {
            throw new ArgumentNullException(nameof(hash));
        }

        return new Password(
            // Intentionally not URL safe to maintain compatibility.
            Convert.ToBase64String(salt),
            Convert.ToBase64String(hash)
        );
    }
}
