/*
 * Converts between FileAttributes and a string of one-letter flags, 'H' for Hidden and 'R' for
 * ReadOnly. ToAttributes looks each letter up in a dictionary built from the list. FromAttributes
 * walks the list in order, so it ignores attributes such as Archive and always emits "H" before
 * "R".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Utility.IO.Platform.Win32
{
    public static class FileMetaAttributes
    {
        private struct AttributeName
        {
            public AttributeName(char flag, FileAttributes attribute)
            {
                this.Flag = flag;
                this.Attributes = attribute;
            }

            public FileAttributes Attributes { get; }
            public char Flag { get; }
        }

        private static readonly List<AttributeName> attributeNameList =
            new List<AttributeName>
            {
                new AttributeName('H', FileAttributes.Hidden),
                new AttributeName('R', FileAttributes.ReadOnly),
            };

        /// <summary>
        /// ToDictionary throws on a repeated Flag, so every letter in the list must be distinct.
        /// </summary>
        private static readonly Dictionary<char, AttributeName> attributeNameDict =
            FileMetaAttributes.attributeNameList.ToDictionary(x => x.Flag);

        public static FileAttributes ToAttributes(string attributeFlags)
        {
            var result = FileAttributes.None;

            foreach (var flag in attributeFlags)
            {
                // A letter not in the table throws KeyNotFoundException. Repeats are harmless:
                // "HRH" gives Hidden|ReadOnly.
                result |= FileMetaAttributes.attributeNameDict[flag].Attributes;
            }

            // An empty string gives Normal rather than zero, because Normal is only valid when
            // used alone.
            return result == FileAttributes.None ? FileAttributes.Normal : result;
        }

        public static string FromAttributes(FileAttributes attributes)
        {
            var result = new StringBuilder();

            foreach (var attribute in FileMetaAttributes.attributeNameList)
            {
                if (attributes.HasFlag(attribute.Attributes))
                {
                    result.Append(attribute.Flag);
                }
            }

            return result.ToString();
        }
    }
}
