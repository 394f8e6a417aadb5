/*
 * Extended SWIFT text of 1 to 140 characters, used for Ustrd remittance text.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class ExtendedSwiftString1To140 : ExtendedSwiftString
    {
        public ExtendedSwiftString1To140(string value)
            : base(value, 1, 140)
        {
        }
    }
}
