/*
 * Translates between FileAttributes flags and a short letter string, with 'H' for Hidden and 'R'
 * for ReadOnly, so file metadata can travel as text. The list sets the letter order that
 * FromAttributes produces, and the dictionary built from it serves ToAttributes. For these two
 * flags the conversions are inverse, e.g. Hidden|ReadOnly gives "HR" and "HR" gives them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Synchro.Exception;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32;

public static class FileMetaAttributes
{
    private readonly struct AttributeName
    {
        public AttributeName(char flag, FileAttributes attribute)
        {
            Flag = flag;
            Attributes = attribute;
        }

        public FileAttributes Attributes { get; }

        public char Flag { get; }
    }

    private static readonly List<AttributeName> attributeNameList = new List<AttributeName>
    {
        new AttributeName('H', FileAttributes.Hidden),
        new AttributeName('R', FileAttributes.ReadOnly)
    };

    private static readonly Dictionary<char, AttributeName> attributeNameDict =
        attributeNameList.ToDictionary(x => x.Flag);

    public static FileAttributes ToAttributes(string attributeFlags)
    {
        if (attributeFlags == null)
        {
            throw new ArgumentNullException(nameof(attributeFlags));
        }

        var attributeFlagsOut = FileAttributes.None;
        foreach (var attributeFlag in attributeFlags)
        {
            // A letter that is not in the dictionary, such as lowercase 'h', throws
            // KeyNotFoundException; a repeated letter just sets the same bit again.
            attributeFlagsOut |= attributeNameDict[attributeFlag].Attributes;
        }

        // No letters means Normal rather than None, so "" maps to Normal, and Normal maps back to
        // "".
        return attributeFlagsOut == FileAttributes.None ? FileAttributes.Normal : attributeFlagsOut;
    }

    public static string FromAttributes(FileAttributes attributes)
    {
        var attributeFlags = new System.Text.StringBuilder();

        foreach (var attributeName in attributeNameList)
        {
            var hasAttribute = attributes.HasFlag(attributeName.Attributes);

            if (hasAttribute)
            {
                attributeFlags.Append(attributeName.Flag);
            }
        }

        return attributeFlags.ToString();
    }
}
