/*
 * Reads a Cresus data file to get its document id (SoftwareId) and, for salary files, a year.
 * Create builds the instance, taking the year from the file name, then Extract picks a reader by
 * extension. Billing files load as plain XML and Bacchus files as JSON. Accounting and salary
 * files are binary, with an XML block cut out between two byte markers. A missing or unreadable id
 * raises the shared "old file" SyncException.
 */
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Quanotra.Sync.Client.Cresus.Extractor
{
    public class CresusExtractor
    {
        /// <summary>
        /// UTF-8 bytes that come just before the embedded XML in .cre, .nmc and .salx files; the
        /// slice starts right after them.
        /// </summary>
        private static readonly byte[] marker = Encoding.UTF8.GetBytes("*E7BCA81D14CD457E818CDB8578E14C8D*");
        /// <summary>
        /// UTF-8 bytes of the closing root tag; the slice ends after its last occurrence, so the
        /// tag stays in the parsed XML.
        /// </summary>
        private static readonly byte[] ender = Encoding.UTF8.GetBytes("</FileDescription>");

        /// <summary>
        /// Year starts from the file name and ExtractSalaire may replace it; nothing is read from
        /// disk until Extract runs.
        /// </summary>
        private CresusExtractor(string path, bool fromDetach = false)
        {
            this.Path = path;
            this.FileName = System.IO.Path.GetFileName(path);
            this.FileExtension = System.IO.Path.GetExtension(path).ToLowerInvariant();
            this.Year = GetYearFromName(path);
            this.FromDetach = fromDetach;
        }

        public string Path { get; }

        public string FileName { get; }

        public string FileExtension { get; }

        public string SoftwareId { get; private set; }

        public int Year { get; private set; }

        public bool FromDetach { get; }

        /// <summary>
        /// This is the only way to get an instance, so every extractor returned has already run
        /// Extract; read and parse failures surface from this task.
        /// </summary>
        public static async Task<CresusExtractor> Create(string path, bool fromDetach = false)
        {
            var extractor = new CresusExtractor(path, fromDetach);
            await extractor.Extract();
            return extractor;
        }

        /// <summary>
        /// Blocks the calling thread until extraction ends; as with any Task.Result wait,
        /// exceptions arrive wrapped in an AggregateException.
        /// </summary>
        public static string GetSoftwareId(string path, bool fromDetach = false)
        {
            var extractor = Create(path, fromDetach).Result;
            return extractor.SoftwareId;
        }

        /// <summary>
        /// Other extensions match no case, so SoftwareId stays null and no exception is raised.
        /// </summary>
        private async Task Extract()
        {
            switch (this.FileExtension)
            {
                case ".fac":
                    this.ExtractFacturation();
                    break;

                case ".salx":
                    await this.ExtractSalaire();
                    break;

                case ".cre":
                case ".nmc":
                    await this.ExtractCompta();
                    break;

                case ".crb":
                    this.ExtractBacchus();
                    break;
            }
        }

        private void ExtractFacturation()
        {
            XDocument facDocument;
            try
            {
                facDocument = XDocument.Load(this.Path);
            }
            catch (System.Exception)
            {
                throw this.ThrowException();
            }
            string id = facDocument.Element("FileDescription")?.Element("File")?.Attribute("id")?.Value;

            // Detached files skip the Softwares check and only need an id.
            if(!this.FromDetach)
            {
                this.ValidateVersion(facDocument);
            }

            if (id != null)
            {
                this.SoftwareId = id;
            }
            else
            {
                throw this.ThrowException();
            }
        }

        /// <summary>
        /// Needs a FileDescription/Softwares element with at least one child. It runs before the id
        /// check, so a file that fails here never reaches that check.
        /// </summary>
        private void ValidateVersion(XDocument facDocument)
        {
            XElement softwareElement = facDocument.Element("FileDescription")?.Element("Softwares");
            if (softwareElement is null || !softwareElement.HasElements)
            {
                throw this.ThrowException();
            }
        }

        private async Task ExtractCompta()
        {
            XDocument docXml = await this.ExtractXml().ConfigureAwait(false);
            string id = docXml.Element("FileDescription")?.Element("File")?.Attribute("id")?.Value;
            if (id != null)
            {
                this.SoftwareId = id;
            }
            else
            {
                throw this.ThrowException();
            }
        }

        private async Task ExtractSalaire()
        {
            XDocument docXml = await this.ExtractXml().ConfigureAwait(false);
            string id = docXml.Element("FileDescription")?.Element("File")?.Attribute("id")?.Value;
            if (id != null)
            {
                this.SoftwareId = id;
            }
            else
            {
                throw this.ThrowException();
            }

            // The first About/Data entry named year with a numeric value wins and returns at once,
            // overriding the year taken from the file name.
            foreach (XElement item in docXml.Descendants("About").Descendants("Data"))
            {
                if (item.Attribute("name").Value == "year" && int.TryParse(item.Attribute("value").Value, out int year))
                {
                    this.Year = year;
                    return;
                }
            }

            // Reached only when no numeric year entry exists; the file-name year then stands, and
            // if that is 0 the file is rejected.
            if (this.Year == 0)
            {
                throw new SyncException(Catalog.GetString("File {0} whitout date are not supported", this.FileName));
            }
        }

        private void ExtractBacchus()
        {
            string content = TextFile.ReadAllText(this.Path);
            string id;
            try
            {
                // Invalid JSON is reported as an old file; a missing DocumentId gives null here.
                id = JObject.Parse(content).GetValue("DocumentId")?.ToString();
            }
            catch (JsonException)
            {
                throw this.ThrowException();
            }

            // Unlike the XML readers, an empty id also counts as missing.
            if (!string.IsNullOrEmpty(id))
            {
                this.SoftwareId = id;
                return;
            }

            throw this.ThrowException();
        }

        private static async Task<byte[]> ReadOnlyFile(string filePath)
        {
            byte[] bytes;
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing; the whole file goes into one buffer.
            using (var csv = new System.IO.FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                bytes = new byte[csv.Length];
                await csv.ReadAsync(bytes, 0, (int)csv.Length);
            }
            return bytes;
        }

        private async Task<XDocument> ExtractXml()
        {
            byte[] allbytes = await ReadOnlyFile(this.Path).ConfigureAwait(false);
            var begin = -1;
            var end = -1;

            for (int i = 0; i < allbytes.Length; i++)
            {
                // begin is set only once, at the first full match of marker; any byte mismatch
                // breaks the inner loop with found false.
                if (begin < 0 && CresusExtractor.marker[0] == allbytes[i])
                {
                    var found = false;
                    for (var j = 1; j < CresusExtractor.marker.Length; j++)
                    {
                        if (allbytes[i + j] != CresusExtractor.marker[j])
                        {
                            found = false;
                            break;
                        }
                        found = true;
                    }

                    if (found)
                    {
                        begin = i + CresusExtractor.marker.Length;
                    }
                }

                // Once begin is set, each full match of ender moves end, so the last closing tag
                // in the file decides where the slice stops.
                if (begin >= 0 && CresusExtractor.ender[0] == allbytes[i])
                {
                    var found = false;
                    for (var j = 1; j < CresusExtractor.ender.Length; j++)
                    {
                        if (allbytes[i + j] != CresusExtractor.ender[j])
                        {
                            found = false;
                            break;
                        }
                        found = true;
                    }

                    if (found)
                    {
                        end = i + CresusExtractor.ender.Length;
                    }
                }
            }

            if (begin < 0 || end < 0)
            {
                throw this.ThrowException();
            }

            // Example: with begin at B and a closing tag found at 500, end is 518 because ender is
            // 18 bytes, and bytes B to 517 are decoded as UTF-8.
            return XDocument.Parse(Encoding.UTF8.GetString(allbytes, begin, end - begin));
        }

        /// <summary>
        /// Returns rather than throws, so callers write throw this.ThrowException(); every rejected
        /// file gets the same message and ErrorCode.IsOld.
        /// </summary>
        private SyncException ThrowException()
        {
            return new SyncException(Catalog.GetString("Old file {0} are not supported", this.FileName), ErrorCode.IsOld);
        }

        private static int GetYearFromName(string path)
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(path);
            // The name must have more than four characters and its last four must parse as an
            // integer. "Ledger2023.salx" gives 2023, while "2023.salx" and "LedgerA.salx" give 0.
            if (fileName.Length > 4 && int.TryParse(fileName.Substring(fileName.Length - 4, 4), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Evaluated on each access, so messages follow the culture configured when the error
        /// occurs.
        /// </summary>
        private static NGettext.ICatalog Catalog => Alririo.Localization.CatalogRepository.Default.GetCatalog<CresusExtractor>(Common.SyncConfiguration.Current.Culture);
    }
}
