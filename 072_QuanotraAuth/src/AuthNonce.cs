/*
 * Returns a fresh GUID as 32 lowercase hex digits without hyphens.
 */
namespace Quanotra.Auth;

using System;

public static class AuthNonce
{
    public static string Create()
    {
        return Guid.NewGuid().ToString("N");
    }
}
