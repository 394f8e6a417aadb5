namespace Quanotra.Pain.Generator.Tools
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Text limited to the SWIFT character set: letters, digits, space and / - ? : ( ) . , ' +
    /// </summary>
    public abstract class SwiftString : RestrictedString
    {
        protected SwiftString(string value, int minLength, int maxLength)
            : base(value, minLength, maxLength, SwiftString.characters)
        {
        }

        private static readonly Regex characters = new Regex(@"^[A-Za-z0-9/\-?:().,'+ ]*$");
    }
}
