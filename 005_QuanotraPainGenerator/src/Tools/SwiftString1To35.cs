/*
 * SWIFT-set text of 1 to 35 characters, used for ids and references.
 */
namespace Quanotra.Pain.Generator.Tools
{
    public sealed class SwiftString1To35 : SwiftString
    {
        public SwiftString1To35(string value)
            : base(value, 1, 35)
        {
        }
    }
}
