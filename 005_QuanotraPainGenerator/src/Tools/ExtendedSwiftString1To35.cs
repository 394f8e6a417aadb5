/*
 * Extended SWIFT text of 1 to 35 characters; an empty or longer value throws ArgumentException.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class ExtendedSwiftString1To35 : ExtendedSwiftString
    {
        public ExtendedSwiftString1To35(string value)
            : base(value, 1, 35)
        {
        }
    }
}
