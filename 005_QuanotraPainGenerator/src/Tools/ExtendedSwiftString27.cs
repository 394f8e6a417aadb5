/*
 * Extended SWIFT text of exactly 27 characters, usable wherever ExtendedSwiftString1To34 is
 * expected.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class ExtendedSwiftString27 : ExtendedSwiftString1To34
    {
        public ExtendedSwiftString27(string value)
            : base(value, 27, 27)
        {
        }
    }
}
