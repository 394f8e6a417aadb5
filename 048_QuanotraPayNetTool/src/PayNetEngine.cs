/*
 * Uploads a batch of invoices and then reports the outcome of each one. Each entry is a base path,
 * with path.xml holding the invoice data and path.pdf the attachment. UploadCresusInvoice converts
 * them into a config, generates and validates the outgoing XML, and uploads it. Any failure is
 * caught and stored in a ResultSet, so one bad invoice does not stop the batch. ReportResults,
 * called afterwards, writes path.log for each entry and shows an error box for each failed one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Quanotra.PayNetTool
{
    public class PayNetEngine
    {
        public PayNetEngine(Form form, string wsUser, string wsPassword, string billerId)
        {
            this.form = form;
            this.wsUser = wsUser;
            this.wsPassword = wsPassword;
            this.billerId = billerId;
            this.resultSets = new List<ResultSet>();
        }

        public void UploadCresusInvoices(string[] invoicePaths)
        {
            foreach (var invoicePath in invoicePaths)
            {
                this.resultSets.Add(UploadCresusInvoice(invoicePath));
            }
        }

        public void ReportResults()
        {
            foreach (var resultSet in this.resultSets)
            {
                resultSet.Report();
            }
        }

        private ResultSet UploadCresusInvoice(string path)
        {
            try
            {
                var xmlContent = System.IO.File.ReadAllText(path + ".xml", Program.IsoEncoding);
                // Wrapping the content in <Envelope> gives one root even when the file has several
                // top-level elements. This is also why every XPath in PayNetConverter starts with
                // Envelope/.
                xmlContent = $"<Envelope>{xmlContent}</Envelope>";

                var xml = XDocument.Parse(xmlContent);
                // A missing PDF loads as an empty array, which ConfigurePayNet rejects, so the
                // invoice is recorded as failed.
                var pdf = LoadPdf(path + ".pdf");

                var config = Quanotra.PayNetTool.PayNetConverter.ConfigurePayNet(xml, pdf);
                var resolver = config.GetResolver();

                var result = XmlInvoiceProducer.Generate(resolver);

                // Any utf-8 declaration is renamed to ISO-8859-1, the encoding used when the text
                // is written and uploaded. This happens only after Generate has validated the
                // text.
                result = result.Replace("encoding=\"utf-8\"", "encoding=\"ISO-8859-1\"");

                // Each run leaves a copy of the final XML in a new temporary file, and nothing
                // here reads it back.
                System.IO.File.WriteAllText(System.IO.Path.GetTempFileName(), result, Program.IsoEncoding);

                var client = new PayNetClient(config)
                {
                    UserName = this.wsUser,
                    Password = this.wsPassword,
                };

                var data = result;

                // The returned shipment ID is only traced, and the ResultSet records success
                // alone.
                var shipmentId = client.Upload(data);

                System.Diagnostics.Trace.WriteLine($"Shipment ID = {shipmentId}");

                return new ResultSet(path);
            }
            catch (Exception e)
            {
                return new ResultSet(path)
                {
                    ErrorMessage = e.Message + "\r\n" + e.StackTrace
                };
            }
        }

        private static byte[] LoadPdf(string path)
        {
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }

            return new byte[0];
        }

        private class ResultSet
        {
            public ResultSet(string path)
            {
                this.Path = path;
            }

            public string Path
            {
                get;
                private set;
            }

            public string ErrorMessage
            {
                get;
                set;
            }

            public void Report()
            {
                using (var writer = new StreamWriter(this.Path + ".log", false, Program.IsoEncoding))
                {
                    // The ID is the second '_'-separated part of the file name. For example,
                    // "C:\out\inv_123" gives "123". A file name without '_' throws after the log file
                    // has already been created empty.
                    var id = System.IO.Path.GetFileName(this.Path).Split('_')[1];

                    if (!string.IsNullOrEmpty(this.ErrorMessage))
                    {
                        var errors = this.ErrorMessage.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                        if (errors.Length > 5)
                        {
                            errors[5] = "...";
                            errors = errors.Take(6).ToArray();
                        }

                        MessageBox.Show(string.Join("\r\n", errors), "Crésus - Paynet", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // A failed invoice is logged as "id;0" and a successful one as "id;1".
                        writer.Write($"{id}");
                        writer.Write($";");
                        writer.Write("0\r\n");
                    }
                    else
                    {
                        writer.Write($"{id}");
                        writer.Write($";");
                        writer.Write("1\r\n");
                    }
                }
            }
        }

        private readonly Form form;
        private readonly string wsUser;
        private readonly string wsPassword;
        private readonly string billerId;
        private readonly List<ResultSet> resultSets;
    }
}
