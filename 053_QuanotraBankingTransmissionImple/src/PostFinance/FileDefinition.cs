/*
 * Holds one entry of the e-finance file list, filled by EFinanceTransmitter from AUNR, FILE_NAME,
 * FILETYP and FILE_FORMAT. The constructor takes identification before filename.
 */
using System;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    class FileDefinition
    {
        public FileDefinition(string identification, string filename, string type, string format)
        {
            this.Identification = identification;
            this.FileName = filename;
            this.Type = type;
            this.Format = format;
        }


        public string FileName { get; }
        public string Identification { get; }
        public string Type { get; }
        public string Format { get; }

    }
}
