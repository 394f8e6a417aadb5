/*
 * Turns a command-line style argument array into one B2B operation: uploading invoice files, or
 * downloading payer invoices, payer and invoice lists, process protocols and registrations to
 * disk. Execute reads the operation from args[0], builds a WebClient from the login, password and
 * biller ID, and dispatches to one private helper. yb-upload instead derives the biller ID from
 * the first file name, and that ID's prefix decides whether WebClient or PayNetTool.PayNetEngine
 * does the upload. Downloads go through GetDownloadPath and WriteDownloadFile, and list downloads
 * write semicolon-separated rows to a caller-named ISO-8859-1 log file. Progress text goes to the
 * optional WaitForm, and diagnostics go to Program.Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using YellowConnection.B2B;
using YellowConnection.YellowWorld.B2B;

namespace Quanotra.YellowTool
{
    public static class AppEngine
    {
        /// <summary>
        /// Expects args as operation, login, password, then either file paths (yb-upload) or the
        /// biller ID followed by operation-specific extras. It runs on the launcher's background
        /// thread with a WaitForm, or on the UI thread with form null when started from MainForm;
        /// the helpers shown here check form for null before setting Message.
        /// </summary>
        public static void Execute (string[] args, Dialogs.WaitForm form)
        {
            // Fewer than four arguments return at once, without showing the console window or
            // logging "Done".
            if (args.Length < 4)
            {
                return;
            }

            string operation = args[0];

            if (operation == "yb-upload")
            {
                string login    = args[1];
                string password = args[2];
                // The biller ID is the first 17 characters of the first file name; a shorter name
                // makes Substring throw ArgumentOutOfRangeException.
                string billerID = GetBillerIdFromFilePath (args[3]);
                // Skip(3) keeps args[3] itself, so every argument from index 3 on is an upload
                // path.
                string[] paths  = args.Skip (3).ToArray ();

                // The prefix picks the upload route: 4110 goes to WebClient, 4101 to
                // PayNetTool.PayNetEngine, and any other prefix is rejected just below.
                bool isPayNet = billerID.StartsWith ("4101");
                bool isYellow = billerID.StartsWith ("4110");
                
                if ((billerID.Length != 17) || (!isPayNet && !isYellow))
                {
                    throw new Exception ("Invalid biller ID: " + billerID);
                }

                if (isYellow)
                {
                    WebClient b2b = new WebClient (login, password, billerID);
                    UploadCresusInvoices (form, b2b, paths);
                }
                if (isPayNet)
                {
                    Quanotra.PayNetTool.PayNetEngine engine = new PayNetTool.PayNetEngine (form, login, password, billerID);
                    engine.UploadCresusInvoices (paths);
                    engine.ReportResults ();
                }
            }
            else
            {
                // Every other operation, known or not, connects with args[1], args[2] and args[3]
                // as login, password and biller ID; an unknown operation matches no branch below
                // and only logs "Done".
                WebClient b2b = new WebClient (args[1], args[2], args[3]);

                if (operation == "upload")
                {
                    // Takes args.Length-4 paths starting at args[4]. For example, 6 arguments give
                    // args[4] and args[5].
                    string[] paths = new string[args.Length-4];
                    Array.Copy (args, 4, paths, 0, paths.Length);
                    UploadNativeInvoices (b2b, paths);
                }
                // This and the later list operations read args[4], and getallpayerinvoices also
                // reads args[5]; a missing extra argument throws IndexOutOfRangeException.
                if (operation == "getpayerlist" || operation == "getpayerlist-archive")
                {
                    // The "-archive" suffix becomes the archive flag passed to each WebClient call
                    // the helper makes.
                    bool archive = operation.EndsWith ("-archive");
                    string e_fin = b2b.BillerID;
                    string logfile = args[4];
                    DownloadPayerList (form, b2b, archive, e_fin, logfile);
                }
                if (operation == "getallpayerinvoices" || operation == "getallpayerinvoices-trustcheck" ||
                    operation == "getallpayerinvoices-archive" || operation == "getallpayerinvoices-trustcheck-archive")
                {
                    // "-trustcheck" turns on reading back each downloaded _sig.xml file for its
                    // verification state.
                    bool trust = operation.Contains ("-trustcheck");
                    bool archive = operation.EndsWith ("-archive");
                    string e_fin = b2b.BillerID;
                    string logfile = args[4];
                    string prefix = args[5];
                    DownloadPayerInvoices (form, b2b, trust, archive, e_fin, logfile, prefix);
                }
                if (operation == "getinvoicelist" || operation == "getinvoicelist-archive")
                {
                    bool archive = operation.EndsWith ("-archive");
                    DownloadInvoiceList (form, b2b, archive);
                }
                if (operation == "getprocessprotocollist" || operation == "getprocessprotocollist-archive")
                {
                    bool archive = operation.EndsWith ("-archive");
                    string prefix = args[4];
                    DownloadProcessProtocolList (form, b2b, prefix, archive);
                }
                if (operation == "getregistrationlist" || operation == "getregistrationlist-archive")
                {
                    bool archive = operation.EndsWith ("-archive");
                    string prefix = args[4];
                    DownloadRegistrationList (form, b2b, prefix, archive);
                }
            }

            // Reached after any branch finishes without throwing, including an unknown operation.
            Program.ShowConsoleWindow ();
            Program.Log.WriteLine ("Done, '{0}'.", operation);
        }

        /// <summary>
        /// Builds invoices named from the packet file names and uploads them in one call; the
        /// returned array holds one entry per failed invoice and is only logged, never thrown.
        /// </summary>
        private static void UploadNativeInvoices(WebClient b2b, string[] paths)
        {
            var invoices = b2b.CreateInvoiceList (InvoiceSource.UsePacketFileNames, paths);

            // Upload the invoice
            string[] res = b2b.UploadInvoice (invoices);

            if (res.Length != 0)
            {
                Program.Log.WriteLine ("Error: {0} failed invoice(s):", res.Length);
                foreach (string r in res)
                {
                    Program.Log.WriteLine ("  {0}", r);
                }
            }
        }

        /// <summary>
        /// Writes each RGXMLSIG or PDF document in the biller's invoice list under prefix and
        /// writes one row per saved file to logfile, which is overwritten. Rows read
        /// year-month-day;type;path with zero padding, so day 5 becomes 05.
        /// </summary>
        private static void DownloadPayerInvoices(Dialogs.WaitForm form, WebClient b2b, bool trust, bool archive, string e_bill, string logfile, string prefix)
        {
            using (var log = new StreamWriter (logfile, false, Program.IsoEncoding))
            {
                foreach (Report r in b2b.GetInvoiceListOfIds(e_bill, archive))
                {
                    var day = r.DeliveryDate.Day;
                    var month = r.DeliveryDate.Month;
                    var year = r.DeliveryDate.Year;

                    // The document is fetched for every report, even when its file type matches
                    // neither branch below and nothing is written.
                    DownloadFile document = b2b.GetPayerInvoiceById (e_bill, r.BillerId, r.TransactionId, r.FileType);

                    // Write XML file + signature
                    if (r.FileType == "RGXMLSIG")
                    {
                        var f = document;
                        if (f.FileName != null && f.Data != null)
                        {
                            if (form != null)
                            {
                                form.Message = r.DeliveryDate.ToShortDateString () + " " + f.FileName;
                            }

                            string path = GetDownloadPath (prefix, f.FileName);
                            bool verified = false;

                            // The file is written before the check because the check reads it back
                            // from disk.
                            WriteDownloadFile (f, path);

                            // verified can only become true for _sig.xml files with trust on;
                            // every other RGXMLSIG file, and every one when trust is off, is
                            // logged with type RGXMLbad.
                            if (path.ToLowerInvariant ().EndsWith ("_sig.xml") && trust)
                            {
                                string text = File.ReadAllText (path);
                                // A plain substring search for the verification element with
                                // State="ok"; any other state or spacing counts as not verified.
                                if (text.Contains ("<Verification State=\"ok\">"))
                                {
                                    verified = true;
                                }
                                else
                                {
                                    verified = false;
                                }
                            }

                            log.WriteLine ("{2}-{1}-{0};{3};{4}", day.ToString ("00"), month.ToString ("00"), year.ToString ("0000"),
                                verified ? r.FileType : "RGXMLbad", path);
                        }
                    }

                    // Write PDF
                    if (r.FileType == "PDF")
                    {
                        var f = document;
                        if (f.FileName != null && f.Data != null)
                        {
                            if (form != null)
                            {
                                form.Message = r.DeliveryDate.ToShortDateString () + " " + f.FileName;
                            }

                            string path = GetDownloadPath (prefix, f.FileName);

                            log.WriteLine ("{2}-{1}-{0};{3};{4}", day.ToString ("00"), month.ToString ("00"), year.ToString ("0000"), r.FileType, path);

                            WriteDownloadFile (f, path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the biller's invoice reports without downloading them, writing one
        /// year-month-day;transaction ID;file type row each to logfile, which is overwritten.
        /// </summary>
        private static void DownloadPayerList(Dialogs.WaitForm form, WebClient b2b, bool archive, string e_bill, string logfile)
        {
            using (var log = new StreamWriter (logfile, false, Program.IsoEncoding))
            {
                foreach (Report r in b2b.GetInvoiceListOfIds(e_bill, archive))
                {
                    var day = r.DeliveryDate.Day;
                    var month = r.DeliveryDate.Month;
                    var year = r.DeliveryDate.Year;

                    log.WriteLine ("{2:0000}-{1:00}-{0:00};{3};{4}", day, month, year, r.TransactionId, r.FileType);
                 }
            }
        }

        /// <summary>
        /// Uploads each base path as a pair of files, path.xml and path.pdf, in a single
        /// UploadInvoice call. It then writes path.log for every path, holding the transaction ID
        /// and 1 for success or 0 for failure. Every path starts as a failure, so an exception
        /// before the results are sorted marks all paths 0, and its message becomes the shown
        /// error.
        /// </summary>
        private static void UploadCresusInvoices(Dialogs.WaitForm form, WebClient b2b, string[] paths)
        {
            List<string> failures = new List<string> ();
            failures.AddRange (paths);  // by default all files are failures...

            List<Invoice> invoices = new List<Invoice> ();

            // Holds the exception message for the error box; it stays empty when the upload
            // reported failures without throwing, and then a generic French message is shown.
            string globalError = "";

            try
            {
                foreach (string source in paths)
                {
                    string billerID = GetBillerIdFromFilePath(source);
                    string transactionID = GetTransactionIdFromFilePath(source);

                    string transactionName = Path.GetFileName (source);
                    // A valid base name is exactly 28 characters: the 17-character biller ID, an
                    // underscore and the 10-character transaction ID. A base path that has an
                    // extension fails here, because GetFileName keeps the extension.
                    if (billerID+"_"+transactionID != transactionName)  // ensures file name matches the content of the file
                    {
                        throw new ApplicationException (string.Format ("Invalid file name: {0}", transactionName));
                    }

                    // Each path adds two entries, so invoices.Count/2 in the log below is the
                    // number of base paths.
                    b2b.CreateInvoice (invoices, source+".xml", InvoiceSource.UseCresusOneFileName);
                    b2b.CreateInvoice (invoices, source+".pdf", InvoiceSource.UseCresusOneFileName);
                }

                Program.Log.WriteLine ("UploadInvoice, {0} invoice files, {1} invoices", invoices.Count, invoices.Count/2);
                string[] results = b2b.UploadInvoice (invoices);

                Program.Log.WriteLine ("Done, {0} failures", results.Length);

                // Both lists start with every path; each pass keeps only the paths whose file with
                // that extension appears among the reported failures.
                List<string> pdfFailures = new List<string> (failures);
                RemoveSuccessfulUploads (failures, results, ".xml");
                RemoveSuccessfulUploads (pdfFailures, results, ".pdf");
                failures.AddRange (pdfFailures);  // a path fails when its XML or its PDF failed
            }
            catch (Exception e)
            {
                globalError = e.Message;
                Program.Log.WriteLine (e.Message);
                Program.Log.WriteLine (e.StackTrace);
            }
            finally
            {
                // Write a log file containing the failures and successes
                foreach (string source in paths)
                {
                    // The finally block runs even after an exception, so every path gets its log
                    // file, overwriting any earlier one.
                    using (var log = new StreamWriter (source + ".log", false, Program.IsoEncoding))
                    {
                        // A path appears twice in failures when both of its files failed; Contains
                        // is unaffected by that.
                        if (failures.Contains (source))
                        {
                            if (string.IsNullOrEmpty (globalError))
                            {
                                globalError = "Erreur non précisée.";
                            }

                            string[] lines = globalError.Split (new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            if (lines.Length > 5)
                            {
                                lines[5] = "...";
                                globalError = string.Join ("\r\n", lines, 0, Math.Min (lines.Length, 6));
                            }
                            // The box is modal and appears once for each failed path, each time
                            // with the same text.
                            MessageBox.Show (globalError, "Crésus YellowTool - Erreur avec E-finance", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            // Takes the text after the first underscore of the file name.
                            log.Write ("{0}", Path.GetFileName (source).Split ('_')[1]);  // transaction ID
                            log.Write (";");
                            log.Write ("0\r\n");
                        }
                        else
                        {
                            log.Write ("{0}", Path.GetFileName (source).Split ('_')[1]);  // transaction ID
                            log.Write (";");
                            log.Write ("1\r\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes 10 characters from index 18 of the name without extension, skipping the
        /// 17-character biller ID and the separator after it; shorter names throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetTransactionIdFromFilePath(string path)
        {
            return Path.GetFileNameWithoutExtension (path).Substring (18, 10);
        }

        /// <summary>
        /// Shorter names than 17 characters make Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private static string GetBillerIdFromFilePath(string path)
        {
            return Path.GetFileNameWithoutExtension (path).Substring (0, 17);
        }

        /// <summary>
        /// Filters failures in place, keeping each entry whose entry+extension ends with the
        /// lowercased form of some string in failed and removing the rest. For example, with
        /// extension .xml, entry "in\41_7" stays if failed holds "41_7.XML", since "in\41_7.xml"
        /// ends with "41_7.xml".
        /// </summary>
        private static void RemoveSuccessfulUploads(List<string> failures,
            string[] failed, string extension)
        {
            // i only advances when an entry is kept, because RemoveAt shifts the next entry into
            // position i.
            int i = 0;
            while (i < failures.Count)
            {
                string failure_ext = failures[i] + extension;

                bool found = false;
                foreach (string f in failed)
                {
                    if (failure_ext.EndsWith (f.ToLower ()))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    ++i;
                }
                else
                {
                    failures.RemoveAt (i);
                }
            }
        }

        /// <summary>
        /// Downloads each non-empty invoice batch of the biller into the current working directory;
        /// entries with Count 0 are only logged.
        /// </summary>
        private static void DownloadInvoiceList(Dialogs.WaitForm form, WebClient b2b, bool archive)
        {
            var list = b2b.GetInvoiceList (b2b.BillerID, archive);

            foreach (var f in list)
            {
                Program.Log.WriteLine ("{0}, {1} files, {2} format{3}",
                    f.DeliveryDate.ToShortDateString(), f.Count, f.FileType, archive ? "" : ", *** new ***");

                if (f.Count > 0)
                {
                    string path = Directory.GetCurrentDirectory ();
                    WriteDownloadFiles (b2b.GetInvoice (b2b.BillerID, f.DeliveryDate, archive), path);
                }
            }
        }

        /// <summary>
        /// Downloads every process protocol listed for the biller into the folder given by prefix,
        /// with one GetProcessProtocol call per creation date.
        /// </summary>
        private static void DownloadProcessProtocolList(Dialogs.WaitForm form, WebClient b2b, string prefix, bool archive)
        {
            var list = b2b.GetProcessProtocolList (b2b.BillerID, archive);

            foreach (var f in list)
            {
                Program.Log.WriteLine ("{0}, {1} format{2}", f.CreationDate.ToShortDateString (), f.FileType, archive ? "" : ", *** new ***");
                WriteDownloadFiles (b2b.GetProcessProtocol (b2b.BillerID, f.CreationDate, archive), prefix);
            }
        }

        /// <summary>
        /// Downloads every registration listed for the biller into the folder given by prefix, with
        /// one GetRegistration call per creation date.
        /// </summary>
        private static void DownloadRegistrationList(Dialogs.WaitForm form, WebClient b2b, string prefix, bool archive)
        {
            var list = b2b.GetRegistrationList (b2b.BillerID, archive);

            foreach (var f in list)
            {
                Program.Log.WriteLine ("{0}, {1} format{2}", f.CreationDate.ToShortDateString (), f.FileType, archive ? "" : ", *** new ***");
                WriteDownloadFiles (b2b.GetRegistration (b2b.BillerID, f.CreationDate, archive), prefix);
            }
        }

        /// <summary>
        /// Skips entries with a null name or null data; the log line shows the folder prefix, not
        /// the final path.
        /// </summary>
        internal static void WriteDownloadFiles(DownloadFile[] files, string path_prefix)
        {
            foreach (DownloadFile f in files)
            {
                if (f.FileName != null && f.Data != null)
                {
                    Program.Log.WriteLine ("Writing '{0}' to '{1}'", f.FileName, path_prefix);

                    string path = GetDownloadPath (path_prefix, f.FileName);
                    WriteDownloadFile (f, path);
                }
            }
        }

        /// <summary>
        /// Returns Path.Combine(prefix, fileName) only when its full path lies inside the full path
        /// of prefix, where an empty prefix means the current directory; otherwise it throws
        /// InvalidDataException. For example, prefix "out" with name "..\a.pdf" resolves beside out
        /// and is rejected, as is a rooted name outside it.
        /// </summary>
        private static string GetDownloadPath(string prefix, string fileName)
        {
            string path = Path.Combine (prefix, fileName);
            string baseFolder = Path.GetFullPath (string.IsNullOrEmpty (prefix) ? "." : prefix);
            string separator = Path.DirectorySeparatorChar.ToString ();
            // The trailing separator stops a sibling folder such as "out2" from matching the root
            // "out".
            string root = baseFolder.EndsWith (separator) ? baseFolder : baseFolder + separator;
            string fullPath = Path.GetFullPath (path);

            if (!fullPath.StartsWith (root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException (string.Format ("Invalid file name: {0}", fileName));
            }

            return path;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file at path with f.Data.
        /// </summary>
        internal static void WriteDownloadFile(DownloadFile f, string path)
        {
            using (var stream = new FileStream (path, FileMode.Create))
            {
                using (var writer = new BinaryWriter (stream))
                {
                    writer.Write (f.Data);
                }
            }
        }
    }
}
