/*
 * Extended SWIFT text of 1 to 34 characters. The protected constructor lets subclasses set other
 * bounds, as ExtendedSwiftString27 does.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public class ExtendedSwiftString1To34 : ExtendedSwiftString
    {
        public ExtendedSwiftString1To34(string value)
            : this(value, 1, 34)
        {
        }

        protected ExtendedSwiftString1To34(string value, int minLength, int maxLength)
            : base(value, minLength, maxLength)
        {
        }
    }
}
