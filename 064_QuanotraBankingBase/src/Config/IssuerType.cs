/*
 * Kinds of issuer; Unspecified is the only member and the factory's default.
 */
namespace Quanotra.Banking.Base.Config
{
    public enum IssuerType
    {
        Unspecified,
    }
}
