/*
 * Extended SWIFT text of 1 to 70 characters, used for party and bank names.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class ExtendedSwiftString1To70 : ExtendedSwiftString
    {
        public ExtendedSwiftString1To70(string value)
            : base(value, 1, 70)
        {
        }
    }
}
