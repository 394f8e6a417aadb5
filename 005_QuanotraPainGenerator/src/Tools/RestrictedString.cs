/*
 * Base of the checked text types: a subclass fixes the length range and a character pattern, and
 * the constructor enforces both before it stores the text.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Text whose length and characters are checked at construction. The value is written as is
    /// into the XML.
    /// </summary>
    public abstract class RestrictedString
    {
        /// <summary>
        /// Checks run in the order null, length, characters. Patterns such as ^[...]*$ accept the
        /// empty string, so the length check is what rejects "" when the minimum is 1.
        /// </summary>
        protected RestrictedString(string value, int minLength, int maxLength, Regex allowedCharacters)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (value.Length < minLength || value.Length > maxLength)
            {
                throw new ArgumentException(string.Format("'{0}' must have {1} to {2} characters.", value, minLength, maxLength));
            }
            if (!allowedCharacters.IsMatch(value))
            {
                throw new ArgumentException(string.Format("'{0}' contains characters that are not allowed.", value));
            }
            this.value = value;
        }

        public string Value
        {
            get
            {
                return this.value;
            }
        }

        public override string ToString()
        {
            return this.value;
        }

        /// <summary>
        /// Explicit cast; a null reference becomes a null string instead of throwing.
        /// </summary>
        public static explicit operator string(RestrictedString text)
        {
            return text == null ? null : text.value;
        }

        private readonly string value;
    }
}
