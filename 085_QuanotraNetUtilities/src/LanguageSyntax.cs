using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Runtime.CompilerServices;

#nullable enable

namespace Quanotra.Net.Utilities;

public static class LanguageSyntax
{
    /// <summary>
    /// Casts a value into a Camel Case string.
    /// </summary>
    /// <typeparam name="T">The type of the source value.</typeparam>
    /// <param name="value">The source value.</param>
    /// <returns>The Camel Case string.</returns>
    public static string ValueToCamelCase<T>(T value)
        where T : struct, Enum
    {
        // For example, an enum value named HttpStatus becomes the words Http and Status, then the
        // string httpStatus.
        return LanguageSyntax.ToCamelCase(LanguageSyntax.ToWords(value.ToString()));
    }

    /// <summary>
    /// Casts a value into a Camel Case string. If the value is empty, an empty string is returned.
    /// </summary>
    /// <typeparam name="T">The type of the source value.</typeparam>
    /// <param name="value">The source value.</param>
    /// <param name="empty">The value of the empty value.</param>
    /// <returns>The Camel Case string.</returns>
    public static string ValueToCamelCaseOrEmpty<T>(T value, T empty)
        where T : struct, Enum
    {
        // Returns an empty string when value equals the caller's chosen empty member, instead of
        // converting its name.
        return value.Equals(empty)
            ? ""
            : LanguageSyntax.ToCamelCase(LanguageSyntax.ToWords(value.ToString()));
    }

    /// <summary>
    /// Determines whether the value is written in Pascal Case. See http://en.wikipedia.org/wiki/PascalCase for
    /// acceptable formats.
    /// </summary>
    /// <param name="value">The value to test.</param>
    /// <returns><c>true</c> if the value is in Pascal Case; otherwise, <c>false</c>.</returns>
    public static bool IsPascalCase(string value)
    {
        return LanguageSyntax.IsMixedCase(value, LanguageSyntax.CaseState.ExpectUpper);
    }

    /// <summary>
    /// Determines whether the value is written in Camel Case. See http://en.wikipedia.org/wiki/Camel_Case for
    /// acceptable formats.
    /// </summary>
    /// <param name="value">The value to test.</param>
    /// <returns><c>true</c> if the value is in Camel Case; otherwise, <c>false</c>.</returns>
    public static bool IsCamelCase(string value)
    {
        return LanguageSyntax.IsMixedCase(value, LanguageSyntax.CaseState.ExpectLower);
    }

    /// <summary>
    /// Determines whether the value is written in kebab-case.
    /// </summary>
    /// <param name="value">The value to test.</param>
    /// <returns><c>true</c> if the value is in kebab-case; otherwise, <c>false</c>.</returns>
    public static bool IsKebabCase(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // mustStart is true at the start and after each '-': a letter must follow, never a digit
        // or another separator. For example, "a-1" fails while "a1-b" passes.
        var mustStart = true;

        foreach (var c in value)
        {
            // Any non-alphanumeric character other than '-' rejects the value.
            if (!char.IsLetterOrDigit(c))
            {
                //	For lower case names, only '-' characters are valid separators...

                if (mustStart)
                {
                    //	A separator character cannot start the name.

                    return false;
                }

                if (c != '-')
                {
                    //	Found a bogus separator character.

                    return false;
                }

                //	Found a valid separator character. Expect a letter at next cycle.

                mustStart = true;
            }
            else
            {
                if (char.IsUpper(c))
                {
                    //	Expected a lower case character. Fail now.

                    return false;
                }

                if (char.IsDigit(c))
                {
                    //	A number cannot start the name.

                    if (mustStart)
                    {
                        return false;
                    }
                }

                //	Found a valid lower case character (or a digit).

                mustStart = false;
            }
        }

        //	Satisfy the rule : we must not have ended with a separator character !

        return !mustStart;
    }

    /// <summary>
    /// Determines whether the value is written in snake_case.
    /// </summary>
    /// <param name="value">The value to test.</param>
    /// <returns><c>true</c> if the value is in snake_case; otherwise, <c>false</c>.</returns>
    public static bool IsSnakeCase(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // Same rules as IsKebabCase, with '_' as the only separator.
        var mustStart = true;

        foreach (var c in value)
        {
            if (!char.IsLetterOrDigit(c))
            {
                //	For lower case names, only '_' characters are valid separators...

                if (mustStart)
                {
                    //	A separator character cannot start the name.

                    return false;
                }

                if (c != '_')
                {
                    //	Found a bogus separator character.

                    return false;
                }

                //	Found a valid separator character. Expect a letter at next cycle.

                mustStart = true;
            }
            else
            {
                if (char.IsUpper(c))
                {
                    //	Expected a lower case character. Fail now.

                    return false;
                }

                if (char.IsDigit(c))
                {
                    //	A number cannot start the name.

                    if (mustStart)
                    {
                        return false;
                    }
                }

                //	Found a valid lower case character (or a digit).

                mustStart = false;
            }
        }

        //	Satisfy the rule : we must not have ended with a separator character !

        return !mustStart;
    }

    /// <summary>
    /// Breaks a value into individual words.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The array of words.</returns>
    public static string[] ToWords(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Strings of only lowercase letters and digits come back as a single word without being
        // scanned.
        if (LanguageSyntax.IsSimpleWord(value))
        {
            return new[] { value };
        }

        var words = new List<string>();
        var buffer = LanguageSyntax.GetStringBuilder(LanguageSyntax.BufferLength);
        var state = LanguageSyntax.CaseState.ExpectAny;

        foreach (var c in value)
        {
            var separator = false;
            var skip = false;

            // These separators are dropped and close the current word; two separators in a row
            // give no empty word.
            if (c == '-' || c == '_' || c == '.' || c == '+' || c == ' ')
            {
                separator = true;
                skip = true;
                state = LanguageSyntax.CaseState.ExpectAny;
            }
            else if (char.IsUpper(c))
            {
                // "X"
                switch (state)
                {
                    // A capital after lowercase letters starts a new word: "fooBar" gives foo and
                    // Bar.
                    case LanguageSyntax.CaseState.ExpectLower:
                        if (buffer.Length > 0)
                        {
                            words.Add(buffer.ToString());
                            buffer.Clear();
                        }
                        state = LanguageSyntax.CaseState.FirstUpper;
                        break;

                    case LanguageSyntax.CaseState.ExpectAny:
                        state = LanguageSyntax.CaseState.FirstUpper;
                        break;

                    case LanguageSyntax.CaseState.FirstUpper:
                        state = LanguageSyntax.CaseState.SecondUpper;
                        break;

                    // Three or more capitals in a row count as an acronym run.
                    case LanguageSyntax.CaseState.SecondUpper:
                    case LanguageSyntax.CaseState.ThirdUpper:
                        state = LanguageSyntax.CaseState.ThirdUpper;
                        break;
                }
            }
            else if (state == LanguageSyntax.CaseState.ThirdUpper)
            {
                // When lowercase follows an acronym run, its last capital starts the next word:
                // "HTMLParser" gives HTM and LParser only when the run reached ThirdUpper; with
                // four capitals, "XMLHttp" gives XM and LHttp.
                var v = buffer.ToString();
                words.Add(v.Substring(0, v.Length - 1));
                buffer.Clear();
                buffer.Append(v[v.Length - 1]);
                state = LanguageSyntax.CaseState.ExpectLower;
            }
            else
            {
                state = LanguageSyntax.CaseState.ExpectLower;
            }

            if (!skip)
            {
                buffer.Append(c);
            }

            if (separator && buffer.Length > 0)
            {
                words.Add(buffer.ToString());
                buffer.Clear();
            }
        }

        // Flushes the last word when the input does not end with a separator.
        if (buffer.Length > 0)
        {
            words.Add(buffer.ToString());
        }

        // Hands the builder back to the per-thread cache; the words were already copied out.
        LanguageSyntax.ReleaseStringBuilder(buffer);

        return words.ToArray();
    }

    /// <summary>
    /// Breaks a name into individual words by splitting words on spaces, keeping hyphenated
    /// sequences together and preserving trailing dots (e.g., "St." stays intact).
    /// </summary>
    /// <param name="name">The name to split.</param>
    /// <returns>The array of words.</returns>
    public static string[] ToNameWords(string name)
    {
        // Drops a trailing '-' or space left on the last word; for example, "Jean-" comes out as
        // Jean.
        var words = LanguageSyntax.ToNameWordsInternal(name).ToArray();
        if (
            words.Length > 0
            && (
                words[^1][^1] == '-'
                || words[^1][^1] == ' '
            )
        )
        {
            words[^1] = words[^1][..^1];
        }
        return words;
    }

    /// <summary>
    /// Concatenates the provided name words while normalizing the space around hyphens,
    /// but leaving spaces intact when they follow a dot (e.g., "St. James").
    /// </summary>
    /// <param name="words">The words that should be concatenated.</param>
    /// <returns>The concatenated name.</returns>
    public static string ConcatNameWords(IEnumerable<string> words)
    {
        var builder = new StringBuilder();
        var addSpace = false;

        foreach (var word in words)
        {
            if (addSpace)
            {
                builder.Append(' ');
            }

            builder.Append(word);

            if (word.Length > 0)
            {
                // No space goes after a word ending in '-', so hyphenated parts join up again;
                // empty words keep the previous setting.
                addSpace = word[^1] != '-';
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Normalizes the capitalization of names by capitalizing each word (except common
    /// particles such as "de", "du", "di", etc.) and rejoining them.
    /// </summary>
    /// <param name="name">The name to normalize.</param>
    /// <returns>The normalized name.</returns>
    public static string NormalizeNameCapitalization(string name)
    {
        static string Capitalize(string text)
        {
            // One-letter words stay as they are, and so do the listed particles when written in
            // lower case; "De" is not matched and gets capitalized again.
            if (text.Length > 1)
            {
                switch (text)
                {
                    case "de":
                    case "du":
                    case "da":
                    case "di":
                    case "do":
                    case "del":
                    case "la":
                    case "le":
                    case "von":
                    case "van":
                    case "der":
                    case "den":
                        return text;
                }

                // Capitalizes the first letter and lowers the rest: "dUPONT" becomes Dupont.
                return $"{char.ToUpperInvariant(text[0])}{text[1..].ToLowerInvariant()}";
            }

            return text;
        }

        return LanguageSyntax.ConcatNameWords(
            LanguageSyntax.ToNameWords(name).Select(Capitalize)
        );
    }

    private static IEnumerable<string> ToNameWordsInternal(string name)
    {
        ArgumentNullException.ThrowIfNull(name);

        var word = new StringBuilder();
        var previous = ' ';

        foreach (var c in name)
        {
            // A hyphen right after a dot is kept only when the word has more than one character;
            // otherwise the partial word is thrown away.
            if (previous == '.' && c == '-')
            {
                if (word.Length > 1)
                {
                    word.Append(c);
                    previous = c;
                }
                else
                {
                    word.Clear();
                    previous = ' ';
                }

                continue;
            }

            if (!char.IsLetter(c))
            {
                var separator = GetSeparator(c);

                // A separator right after a letter is attached to that word unless it is a space,
                // so "St." keeps its dot and "Jean-" keeps its hyphen.
                if (char.IsLetter(previous))
                {
                    if (separator != ' ')
                    {
                        word.Append(separator);
                    }
                }
                else
                {
                    if (word.Length > 0)
                    {
                        yield return word.ToString();
                    }

                    word.Clear();
                }

                // Non-letters other than '-' and '.' become a space, which later ends the word.
                previous = separator;
                continue;
            }

            // A letter after a separator starts a new word, so "Jean-Paul" gives Jean- and Paul.
            if (!char.IsLetter(previous) && word.Length > 0)
            {
                yield return word.ToString();
                word.Clear();
            }

            word.Append(c);
            previous = c;
        }

        if (word.Length > 0)
        {
            yield return word.ToString();
        }

        static char GetSeparator(char c) =>
            c switch
            {
                '-' => '-',
                '.' => '.',
                _ => ' ',
            };
    }

    private static bool IsSimpleWord(string value)
    {
        var isSimple = true;

        foreach (var c in value)
        {
            // Empty input counts as simple, so ToWords returns a single empty word for it.
            if (!char.IsLower(c) && !char.IsDigit(c))
            {
                isSimple = false;
                break;
            }
        }

        return isSimple;
    }

    /// <summary>
    /// Casts the words into a Camel Case string.
    /// </summary>
    /// <param name="words">The words.</param>
    public static string ToCamelCase(params string[] words)
    {
        if (words == null)
        {
            throw new ArgumentNullException(nameof(words));
        }

        if (words.Length == 0)
        {
            return "";
        }

        // Borrows the cached builder when the total length is under BufferLength.
        var buffer = LanguageSyntax.GetStringBuilder(LanguageSyntax.GetLength(words));

        // The first word is written in lower case.

        buffer.AppendLower(words[0]);

        // Then the remaining words are handled as Pascal Case.

        for (var i = 1; i < words.Length; i++)
        {
            buffer.AppendCapitalized(words[i]);
        }

        var result = buffer.ToString();
        LanguageSyntax.ReleaseStringBuilder(buffer);

        return result;
    }

    /// <summary>
    /// Casts the words into a Pascal Case string.
    /// </summary>
    /// <param name="words">The words.</param>
    public static string ToPascalCase(params string[] words)
    {
        if (words == null)
        {
            throw new ArgumentNullException(nameof(words));
        }

        if (words.Length == 0)
        {
            return "";
        }

        var buffer = LanguageSyntax.GetStringBuilder(LanguageSyntax.GetLength(words));

        // All the words are handled as Pascal Case.

        for (var i = 0; i < words.Length; i++)
        {
            buffer.AppendCapitalized(words[i]);
        }

        var result = buffer.ToString();
        LanguageSyntax.ReleaseStringBuilder(buffer);

        return result;
    }

    /// <summary>
    /// Casts the words into a kebab-case string.
    /// </summary>
    /// <param name="words">The words.</param>
    public static string ToKebabCase(params string[] words)
    {
        if (words == null)
        {
            throw new ArgumentNullException(nameof(words));
        }

        if (words.Length == 0)
        {
            return "";
        }

        var buffer = LanguageSyntax.GetStringBuilder(
            LanguageSyntax.GetLength(words) + words.Length
        );

        // The first word is written in lower case.

        buffer.AppendLower(words[0]);

        // Separate all the remaining words with '-' characters and write the remaining words in lower case.

        for (var i = 1; i < words.Length; i++)
        {
            buffer.Append('-');
            buffer.AppendLower(words[i]);
        }

        var result = buffer.ToString();
        LanguageSyntax.ReleaseStringBuilder(buffer);

        return result;
    }

    /// <summary>
    /// Casts the words into a snake_case string.
    /// </summary>
    /// <param name="words">The words.</param>
    public static string ToSnakeCase(params string[] words)
    {
        if (words == null)
        {
            throw new ArgumentNullException(nameof(words));
        }

        if (words.Length == 0)
        {
            return "";
        }

        var buffer = LanguageSyntax.GetStringBuilder(
            LanguageSyntax.GetLength(words) + words.Length
        );

        // The first word is written in lower case.

        buffer.AppendLower(words[0]);

        // Separate all the remaining words with '_' characters and write the remaining words in lower case.

        for (var i = 1; i < words.Length; i++)
        {
            buffer.Append('_');
            buffer.AppendLower(words[i]);
        }

        var result = buffer.ToString();
        LanguageSyntax.ReleaseStringBuilder(buffer);

        return result;
    }

    /// <summary>
    /// Appends the text to the buffer, making it lower case.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="text">The text.</param>
    public static void AppendLower(this StringBuilder buffer, string text)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(nameof(buffer));
        }

        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        for (var i = 0; i < text.Length; i++)
        {
            buffer.Append(char.ToLowerInvariant(text[i]));
        }
    }

    /// <summary>
    /// Appends the text to the buffer, making only the first character upper case.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="text">The text.</param>
    public static void AppendCapitalized(this StringBuilder buffer, string text)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(nameof(buffer));
        }

        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        if (text.Length == 0)
        {
            return;
        }

        buffer.Append(char.ToUpperInvariant(text[0]));

        // A two-character word keeps the case of its second letter, so an acronym like "ID" stays
        // ID; longer words are lowered after the first letter.
        if (text.Length == 2)
        {
            buffer.Append(text[1]);
        }
        else
        {
            for (var i = 1; i < text.Length; i++)
            {
                buffer.Append(char.ToLowerInvariant(text[i]));
            }
        }
    }

    private static bool IsMixedCase(string value, LanguageSyntax.CaseState state)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        var previousLowerFound = false;

        foreach (var c in value)
        {
            if (!char.IsLetterOrDigit(c))
            {
                //	Found a bogus character; give up immediately

                return false;
            }

            // Starting state decides the first letter: ExpectUpper is used for Pascal and
            // ExpectLower for camel.
            switch (state)
            {
                case LanguageSyntax.CaseState.ExpectUpper:
                    if (!char.IsUpper(c))
                    {
                        return false;
                    }
                    state = LanguageSyntax.CaseState.FirstUpper;
                    continue;

                case LanguageSyntax.CaseState.ExpectLower:
                    if (char.IsUpper(c))
                    {
                        return false;
                    }
                    state = LanguageSyntax.CaseState.Lower;
                    previousLowerFound = true;
                    continue;

                case LanguageSyntax.CaseState.Lower:
                    if (char.IsUpper(c))
                    {
                        // "Xyz..."

                        state = LanguageSyntax.CaseState.FirstUpper;
                    }
                    continue;

                case LanguageSyntax.CaseState.FirstUpper:
                    if (char.IsUpper(c))
                    {
                        // "XYz..."

                        state = LanguageSyntax.CaseState.SecondUpper;
                    }
                    else
                    {
                        state = LanguageSyntax.CaseState.Lower;
                        previousLowerFound = true;
                    }
                    continue;

                case LanguageSyntax.CaseState.SecondUpper:
                    if (char.IsUpper(c))
                    {
                        // "XYZ..."

                        state = LanguageSyntax.CaseState.ThirdUpper;
                        // Three capitals in a row clear the flag, so a lowercase letter must
                        // follow for the value to pass.
                        previousLowerFound = false;
                    }
                    else
                    {
                        state = LanguageSyntax.CaseState.Lower;
                        previousLowerFound = true;
                    }
                    continue;

                // A fourth capital in a row rejects the value, so "ABCD" fails while "ABCd"
                // passes.
                case LanguageSyntax.CaseState.ThirdUpper:
                    if (char.IsUpper(c))
                    {
                        // "XYZX...", "XYXYx...", etc.

                        return false;
                    }
                    state = LanguageSyntax.CaseState.Lower;
                    previousLowerFound = true;
                    continue;

                default:
                    continue;
            }
        }

        //	We must have found at least two transitions (first/second or
        //	second/lower) in order to validate a character string.

        return previousLowerFound;
    }

    private static int GetLength(string[] words)
    {
        var length = 0;

        for (var i = 0; i < words.Length; i++)
        {
            // Null words add nothing to the size hint; they still throw later inside the append
            // helpers.
            if (words[i] != null)
            {
                length += words[i].Length;
            }
        }

        return length;
    }

    private static StringBuilder GetStringBuilder(int length)
    {
        StringBuilder buffer;

        // Short outputs reuse the one builder kept per thread; longer ones get a fresh builder
        // sized exactly.
        if (length < BufferLength)
        {
            buffer = LanguageSyntax.buffer ?? new StringBuilder(BufferLength);
            // Clearing the field hands the builder out, so a nested caller on the same thread gets
            // its own instance.
            LanguageSyntax.buffer = null;
        }
        else
        {
            buffer = new StringBuilder(length);
        }

        return buffer;
    }

    private static string ReleaseStringBuilder(StringBuilder buffer)
    {
        var result = buffer.ToString();

        // Only a builder with exactly BufferLength capacity goes back to the cache, and only when
        // the slot is empty; a grown builder is dropped.
        if (LanguageSyntax.buffer == null && buffer.Capacity == LanguageSyntax.BufferLength)
        {
            LanguageSyntax.buffer = buffer;
            LanguageSyntax.buffer.Length = 0;
        }

        return result;
    }

    private enum CaseState
    {
        /// <summary>Expecting any case state.</summary>
        ExpectAny = 0,

        /// <summary>Expecting an upper case character.</summary>
        ExpectUpper = 1,

        /// <summary>Expecting a lower case character.</summary>
        ExpectLower = 2,

        /// <summary>Expecting either a lower case character or the second upper case character.</summary>
        FirstUpper = 3,

        /// <summary>
        /// Expecting either a lower case character or the third upper case character.
        /// </summary>
        SecondUpper = 4,

        /// <summary>Expecting a lower case character (done).</summary>
        ThirdUpper = 5,

        /// <summary>Expecting a lower case character (done).</summary>
        Lower = 6,
    }

    /// <summary>
    /// Size of the cached builder, and the limit under which it is used.
    /// </summary>
    private const int BufferLength = 200;

    /// <summary>
    /// ThreadStatic gives each thread its own cached builder, so threads never share one.
    /// </summary>
    [ThreadStatic]
    private static StringBuilder? buffer;
}
