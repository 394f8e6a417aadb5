namespace Quanotra.Pain.Generator.Tools
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Text limited to the SWIFT character set extended with accented Latin letters and common
    /// signs.
    /// </summary>
    public abstract class ExtendedSwiftString : RestrictedString
    {
        protected ExtendedSwiftString(string value, int minLength, int maxLength)
            : base(value, minLength, maxLength, ExtendedSwiftString.characters)
        {
        }

        private static readonly Regex characters = new Regex(@"^[A-Za-z0-9/\-?:().,'+ !""#%&*;<>=@_$£\[\]{}\\`´~À-ÖØ-öø-ÿ]*$");
    }
}
