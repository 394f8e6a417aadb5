/*
 * Pairs an issuer string with its security key in one record.
 */
using Microsoft.IdentityModel.Tokens;

namespace Quanotra.Net.Utilities;
#nullable enable
public sealed record IssuerSecurityKey(string Issuer, SecurityKey Key);
