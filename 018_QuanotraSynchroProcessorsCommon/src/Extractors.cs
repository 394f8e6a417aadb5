/*
 * Reads the id and date range of an accounting document from the document itself. XML invoices are
 * parsed directly; .cre, .nmc and .salx files first pass through Header, which cuts the XML
 * description out of the file between a marker and the closing FileDescription tag; .crb/.crx
 * files are read as JSON. Missing data throws InvalidDataException rather than returning an empty
 * value.
 */
using Obretec.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Quanotra.Synchro.Processors.Common
{
    /// <summary>
    /// Reads the id of an accounting document: the File id of its XML description (.fac is XML,
    /// .cre/.nmc/.salx hold it between a marker and "&lt;/FileDescription&gt;"), or DocumentId of a .crb/.crx.
    /// </summary>
    public static class IdExtractor
    {
        public static string Facturation(string path)
        {
            // The whole file is XML, so its root is the FileDescription element that FileId looks
            // for.
            return FileId(XDocument.Load(path));
        }

        public static async Task<string> Compta(string path, IFileSystem fileSystem)
        {
            return FileId(await Header.Read(path, fileSystem).ConfigureAwait(false));
        }

        public static Task<string> Salaire(string path, IFileSystem fileSystem)
        {
            return Compta(path, fileSystem);
        }

        public static async Task<string> Bacchus(string path, IFileSystem fileSystem)
        {
            var text = await fileSystem.CreateReader(path).ReadFile(Encoding.UTF8).ConfigureAwait(false);
            // GetProperty throws when DocumentId is absent; a JSON null becomes an empty string
            // here and so leads to the exception below.
            var id = JsonDocument.Parse(text).RootElement.GetProperty("DocumentId").ToString();
            return string.IsNullOrEmpty(id) ? throw new InvalidDataException("No DocumentId in " + path) : id;
        }

        private static string FileId(XDocument document)
        {
            // A missing element or attribute at any level gives null and ends in the exception.
            return document.Element("FileDescription")?.Element("File")?.Attribute("id")?.Value
                ?? throw new InvalidDataException("No file id in the description");
        }
    }

    /// <summary>
    /// Reads the period of an accounting document: DATEBEG/DATEEND of the .crp beside a .cre/.nmc,
    /// the "year" of a .salx; invoices and .crb/.crx have none.
    /// </summary>
    public static class RangeExtractor
    {
        /// <summary>
        /// Default has both dates empty, which DateRange.Overlap treats as overlapping every range.
        /// </summary>
        public static DateRange Facturation() => default;

        public static DateRange Bacchus() => default;

        public static DateRange Compta(string path, IFileSystem fileSystem)
        {
            var lines = fileSystem.CreateReader(Path.ChangeExtension(path, ".crp")).ReadLineByLine(Encoding.GetEncoding("iso-8859-1"), true);
            Date start = Date.Empty, end = Date.Empty;
            // Reading stops at the BEGIN=JOURNAUX line; a key repeated before it keeps its last
            // value.
            foreach (var line in lines.TakeWhile(l => !l.StartsWith("BEGIN=JOURNAUX")))
            {
                if (line.StartsWith("DATEBEG="))
                {
                    // Substring(8) drops the prefix: "DATEBEG=01.04.2024" gives Date(2024, 4, 1).
                    start = ParseDate(line.Substring(8));
                }
                else if (line.StartsWith("DATEEND="))
                {
                    end = ParseDate(line.Substring(8));
                }
            }

            if (start.IsEmpty || end.IsEmpty)
            {
                throw new InvalidDataException(path + ": DATEBEG or DATEEND missing in the .crp");
            }

            return new DateRange(start, end);
        }

        public static async Task<DateRange> Salaire(string path, IFileSystem fileSystem)
        {
            var header = await Header.Read(path, fileSystem).ConfigureAwait(false);
            // First throws when no About/Data element is named year; year 2024 gives 1 Jan to 31
            // Dec 2024.
            var year = header.Descendants("About").Descendants("Data")
                .Where(d => (string)d.Attribute("name") == "year")
                .Select(d => int.Parse((string)d.Attribute("value"), CultureInfo.InvariantCulture))
                .First();
            return new DateRange(new Date(year, 1, 1), new Date(year, 12, 31));
        }

        private static Date ParseDate(string value)
        {
            var date = DateTime.ParseExact(value.Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture);
            return new Date(date.Year, date.Month, date.Day);
        }
    }

    internal static class Header
    {
        private static readonly byte[] Marker = Encoding.UTF8.GetBytes("*E7BCA81D14CD457E818CDB8578E14C8D*");
        private static readonly byte[] Ender = Encoding.UTF8.GetBytes("</FileDescription>");

        public static async Task<XDocument> Read(string path, IFileSystem fileSystem)
        {
            var bytes = await fileSystem.CreateReader(path).ReadFileData().ConfigureAwait(false);
            var begin = bytes.AsSpan().IndexOf(Marker);
            // The end tag is searched only after the marker, and a missing marker leaves end at
            // -1, so one check covers both cases.
            var end = begin < 0 ? -1 : bytes.AsSpan(begin).IndexOf(Ender);
            if (end < 0)
            {
                throw new InvalidDataException("No description header in " + path);
            }

            begin += Marker.Length;
            // end is counted from the marker's start, so the text runs from just after the marker
            // through the end tag: a marker at byte 10 and end 100 give bytes from 10 +
            // Marker.Length up to 128.
            return XDocument.Parse(Encoding.UTF8.GetString(bytes, begin, end - Marker.Length + Ender.Length));
        }
    }
}
