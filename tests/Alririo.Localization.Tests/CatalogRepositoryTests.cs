/*
 * Builds a GNU .mo catalog in memory and writes it where the repository looks for the domain and
 * culture. It then checks that a known id is translated and an unknown one comes back unchanged.
 * It also checks that asking by culture name or by CultureInfo returns the same catalog instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Alririo.Localization.Tests
{
    public class CatalogRepositoryTests
    {
        [Fact]
        public void GetCatalog_ReadsTheMoFileOfDomainAndCulture()
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "locale", "fr", "LC_MESSAGES");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "TestDomain.mo"), MoFile(
                ("", "Content-Type: text/plain; charset=UTF-8\n"),
                ("Hello", "Bonjour")));

            var repository = new CatalogRepository();
            var catalog = repository.GetCatalog("TestDomain", "fr");

            Assert.Equal("Bonjour", catalog.GetString("Hello"));
            // An id with no translation is returned as it was given.
            Assert.Equal("Unknown", catalog.GetString("Unknown"));
            Assert.Same(catalog, repository.GetCatalog("TestDomain", new CultureInfo("fr")));
        }

        /// <summary>
        /// GNU .mo layout: header, original and translated string tables, then the strings.
        /// </summary>
        static byte[] MoFile(params (string Id, string Text)[] entries)
        {
            // Originals are sorted ordinally, the order the .mo lookup expects, so the empty
            // header id comes first.
            var sorted = entries.OrderBy(e => e.Id, StringComparer.Ordinal).ToArray();
            var n = sorted.Length;
            var strings = new MemoryStream();
            var tables = new int[2, n, 2];
            // Strings begin after the 28-byte header and the two tables, each holding n (length,
            // offset) pairs of 8 bytes. With the two entries of the test, n is 2 and the strings
            // start at 60.
            var offset = 28 + 16 * n;
            for (var t = 0; t < 2; t++)
            {
                for (var i = 0; i < n; i++)
                {
                    var bytes = Encoding.UTF8.GetBytes(t == 0 ? sorted[i].Id : sorted[i].Text);
                    // The stored length leaves out the zero byte written after each string.
                    tables[t, i, 0] = bytes.Length;
                    tables[t, i, 1] = offset + (int)strings.Length;
                    strings.Write(bytes);
                    strings.WriteByte(0);
                }
            }
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            // Header fields in order: magic number, revision 0, entry count, offset of the
            // original table (28), and offset of the translation table (28 + 8n, which is 44 for
            // two entries). Then come the hash table size 0 and a hash offset pointing at the
            // strings.
            foreach (var value in new[] { unchecked((int)0x950412de), 0, n, 28, 28 + 8 * n, 0, offset })
            {
                writer.Write(value);
            }
            // A multidimensional array enumerates in row-major order, so every original pair is
            // written before every translation pair, each as length then offset, little-endian
            // through BinaryWriter.
            foreach (var value in tables)
            {
                writer.Write(value);
            }
            writer.Write(strings.ToArray());
            return file.ToArray();
        }
    }
}
