/*
 * Extended SWIFT text of 1 to 16 characters; an empty or longer value throws ArgumentException.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class ExtendedSwiftString1To16 : ExtendedSwiftString
    {
        public ExtendedSwiftString1To16(string value)
            : base(value, 1, 16)
        {
        }
    }
}
