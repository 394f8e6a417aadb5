#nullable enable

using System;
using System.Text;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// The <see cref="Base64UrlConverter"/> class encodes and decodes strings into and from
    /// Base64URL format.
    /// </summary>
    public static class Base64UrlConverter
    {

        /// <summary>
        /// Encodes a string into a base64url formatted representation.
        /// </summary>
        /// <param name="s">The arbitrary string to encode.</param>
        /// <returns>
        /// The base64url encoded representation of the specified string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="s"/> is <see langword="null"/>.</exception>
        public static string Encode(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            return Encode(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Encodes the GUID as a base64url sequence in escaped form.
        /// </summary>
        /// <param name="value">The GUID.</param>
        /// <returns>
        /// The escaped base64url representation of the specified guid.
        /// </returns>
        public static string Encode(Guid value)
        {
            return Encode(value.ToByteArray());
        }

        /// <summary>
        /// Encodes the byte sequence as a base64 sequence in escaped form.
        /// </summary>
        /// <param name="bytes">The byte sequence.</param>
        /// <returns>
        /// The escaped base64url representation of the specified byte sequence.
        /// </returns>
        public static string Encode(ReadOnlySpan<byte> bytes)
        {
            // An empty span encodes to an empty string; the coalesce only satisfies the nullable
            // return of Escape, which returns non-null for non-null input.
            return Escape(Convert.ToBase64String(bytes, Base64FormattingOptions.None)) ?? "";
        }

        /// <summary>
        /// Escapes the specified base64 sequence by removing padding and replacing + and / by
        /// - and _ respectively.
        /// </summary>
        /// <param name="base64">The input base64 sequence.</param>
        /// <returns>The escaped base64 sequence.</returns>
        public static string? Escape(string? base64)
        {
            if (base64 == null)
            {
                return null;
            }
            int length   = base64.Length;

            // Strips only trailing padding, so a 16-byte GUID (24 base64 chars ending in "==")
            // becomes 22 characters.
            while (length > 0 && base64[length - 1] == '=')
            {
                length--;
            }
            // Maps the two base64 characters that are unsafe in URLs to their base64url
            // counterparts; DecodeBytes reverses this exact mapping.
            base64 = base64
                .Substring(0, length)
                .Replace('+', '-')
                .Replace('/', '_');

            return base64;
        }

        /// <summary>
        /// Decodes a Base-64-url encoded string into a regular string.
        /// </summary>
        /// <param name="value">The Base-64-url encoded string.</param>
        /// <returns>The decoded string.</returns>
        public static string DecodeString(string value)
        {
            return Encoding.UTF8.GetString(DecodeBytes(value));
        }

        /// <summary>
        /// Determines whether the specified string is a valid encoded GUID.
        /// </summary>
        /// <param name="value">The string to test.</param>
        /// <param name="prefix">The optional prefix.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is a valid encoded GUID; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidEncodedGuid(string? value, string? prefix)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // The wildcard "*" is accepted here because DecodeGuid turns it into a freshly
            // generated GUID.
            if (value == "*")
            {
                return true;
            }

            // A 36-character value with dashes at the canonical positions is treated as the
            // standard "d" format and parsed as such, not as base64url.
            if (value.Length == 36 &&
                value[8] == '-' &&
                value[13] == '-' &&
                value[18] == '-' &&
                value[23] == '-')
            {
                return Guid.TryParse(value, out var _);
            }

            // With an empty prefix every value is tried; otherwise the value must start with the
            // prefix, compared ordinally.
            if (string.IsNullOrEmpty(prefix) ||
               value.StartsWith(prefix, StringComparison.Ordinal))
            {
                if (prefix != null)
                {
                    value = value.Substring(prefix.Length);
                }
                try
                {
                    var bytes = DecodeBytes(value);
                    // Throws unless the decoded buffer is exactly 16 bytes, so a 22-character
                    // encoded GUID passes and other lengths do not.
                    _ = new Guid(bytes);
                    return true;
                }
                catch (FormatException)
                {
                }
                catch (ArgumentException)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Decodes a Base-64-url encoded string into a GUID.
        /// </summary>
        /// <param name="value">The Base-64-url encoded string.</param>
        /// <returns>The GUID.</returns>
        public static Guid DecodeGuid(string value)
        {
            return DecodeGuid(value, null, null);
        }

        /// <summary>
        /// Decodes a Base-64-url encoded string into a GUID.
        /// </summary>
        /// <param name="value">The Base-64-url encoded string.</param>
        /// <param name="prefix">The optional prefix (case-sensitive).</param>
        /// <param name="argumentDescription">The argument description (as used in the error message).</param>
        /// <returns>The GUID.</returns>
        public static Guid DecodeGuid(string value, string? prefix, string? argumentDescription)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            // "*" yields a new random GUID on each call, so two calls with "*" never return the
            // same value.
            if (value == "*")
            {
                return Guid.NewGuid();
            }

            if (value.Length == 36 &&
                value[8] == '-' &&
                value[13] == '-' &&
                value[18] == '-' &&
                value[23] == '-')
            {
                return Guid.Parse(value);
            }

            // A 32-character unpunctuated hex form ("n" format) is parsed directly before any
            // base64url decoding is attempted.
            if (Base64UrlConverter.IsGuidLowerHex(value))
            {
                return Guid.Parse(value);
            }

            // A non-matching prefix falls through to a FormatException naming argumentDescription
            // when one is given.
            if (string.IsNullOrEmpty(prefix) ||
                value.StartsWith(prefix, StringComparison.Ordinal))
            {
                if (prefix != null)
                {
                    value = value.Substring(prefix.Length);
                }
                // Throws ArgumentException if the decoded length is not 16 bytes.
                return new Guid(DecodeBytes(value));
            }

            if (argumentDescription == null)
            {
                throw new FormatException("Invalid format for GUID.");
            }
            else
            {
                throw new FormatException(string.Concat("Invalid format for GUID; format does not match ", argumentDescription, "."));
            }
        }

        /// <summary>
        /// Decodes a Base-64-url encoded string into the corresponding sequence of bytes.
        /// </summary>
        /// <param name="value">The Base-64-url encoded string.</param>
        /// <returns>The sequence of bytes.</returns>
        /// <exception cref="FormatException"/>
        public static byte[] DecodeBytes(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (value.Length == 0)
            {
                return [];
            }

            // Undoes the character substitution made by Escape so the standard base64 decoder
            // accepts the text.
            value = value
                .Replace('-', '+')
                .Replace('_', '/');

            // Restores the padding removed by Escape: a remainder of 2 needs "==", 3 needs "=",
            // and 1 can never come from valid base64, so it is rejected.
            switch (value.Length % 4)
            {
                case 2:
                    value += "==";
                    goto case 0;
                case 3:
                    value += "=";
                    goto case 0;
                default:
                    throw new FormatException("Base-64-url encoded string has not a valid length");
                case 0:
                    return Convert.FromBase64String(value);
            }

        }

        /// <summary>
        /// Accepts exactly 32 characters of digits or lowercase letters; DecodeGuid relies on
        /// Guid.Parse to reject letters beyond 'f'.
        /// </summary>
        public static bool IsGuidLowerHex(string? value)
        {
            if (string.IsNullOrEmpty(value) || value.Length != 32)
            {
                return false;
            }

            for (int i = 0; i < value.Length; i++)
            {
                var ch = value[i];

                if (('0' <= ch) && (ch <= '9'))
                {
                    continue;
                }
                if (('a' <= ch) && (ch <= 'z'))
                {
                    continue;
                }

                return false;
            }

            return true;
        }
    }
}
