/*
 * Picks an archiver from a format, a file name or a file, with the name and file overloads
 * narrowing down to the format overload; only Zip yields an archiver.
 */
using System;
using System.IO;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;

namespace Quanotra.Banking.Base.Implementation.Utils.Archive
{
    internal sealed class ArchiverFactory : IArchiverFactory
    {
        public Archiver Create(ArchiveFormats format)
        {
            switch (format)
            {
                case ArchiveFormats.Zip:
                    return new ZipArchiver();
                default:
                    // Any other enum value, including numeric values with no named member, throws
                    // ArgumentException.
                    throw new ArgumentException($"Archive format {format} is unsupported");
            }
        }

        public Archiver Create(string archiveName)
        {
            // Example: "backup.ZIP" gives ".ZIP", then "ZIP", which parses case-insensitively to
            // Zip; a name without an extension gives "", which fails to parse and throws.
            var extension = Path.GetExtension(archiveName).TrimStart('.');
            if (!Enum.TryParse(extension, true, out ArchiveFormats format))
            {
                throw new ArgumentException($"{archiveName} is no known archive");
            }
            return Create(format);
        }

        public Archiver Create(IFile archive)
        {
            return Create(archive.FileName);
        }
    }
}
