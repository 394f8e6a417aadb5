/*
 * Drives the e-invoicing tool end to end against the local servers that TestServices starts. The
 * engine uploads invoice files, the program's entry point is run to fetch shipment answers into a
 * folder, and the sent XML, the per-invoice log and the answers are checked. Servers and accounts
 * are shared by every test, so each test looks up its own document by id instead of counting all
 * results. Two further tests check culture-independent amounts and the parsing of confirmation
 * replies.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quanotra.Tests;
using Xunit;

namespace Quanotra.PayNetTool.Tests
{
    public class PayNetToolTests
    {
        public PayNetToolTests()
        {
            // Start does nothing itself; calling it runs the static constructor that starts the
            // servers and redirects the tool's URLs.
            TestServices.Start ();
        }

        static void RunProgram(params string[] args)
        {
            // Runs the program's Main through reflection with the given arguments, as from the
            // command line.
            typeof (PayNetClient).Assembly.EntryPoint.Invoke (null, new object[] { args });
        }

        static PayNetShipmentStatus[] GetAllShipmentData(string user, string password)
        {
            var folder = TestServices.NewFolder ();
            RunProgram ("-getallshipmentdata", user, password, folder);
            // Reads every shipment answer that the program saved into the fresh folder.
            return Directory.GetFiles (folder, "Paynet-*.Shipment.xml").Select (PayNetManager.GetShipmentStatus).ToArray ();
        }

        [Fact]
        public void UploadedInvoiceIsAnsweredAndGetAllShipmentDataSavesAndConfirmsTheAnswer()
        {
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), "41010000000000001", "0000000001", "41100000000000090");
            var engine = new PayNetEngine (null, "TEST:" + TestServices.User, TestServices.Password, "41010000000000001");
            engine.UploadCresusInvoices (new[] { path });
            engine.ReportResults ();

            // The log holds the invoice id, a semicolon, and 1 for a successful upload; the
            // failing tests below expect 0.
            Assert.Equal ("0000000001;1\r\n", File.ReadAllText (path + ".log"));
            var sent = XDocument.Load (Directory.GetFiles (Path.Combine (TestServices.Folder, "paynet", "taken")).Single (x => File.ReadAllText (x).Contains ("<IC-Ref>0000000001<"))).Root;
            // ESR customer number 01-12593-3 becomes 010125933: the middle part is padded to six
            // digits and the dashes are removed. The tax id loses its punctuation and its trailing
            // word.
            Assert.Equal ("010125933", sent.Descendants ("Acct-No").Single ().Value);
            Assert.Equal ("CHE102355637", sent.Descendants ("Tax-No").Single ().Value);
            // The invoice spells out the sender's country as a word, yet the sent XML must carry
            // the code CH. Zürich checks that the ISO-8859-1 file was read with its accents.
            Assert.Equal ("CH", sent.Descendants ("Country").First ().Value);
            Assert.Equal ("Zürich", sent.Descendants ("City").Last ().Value);
            Assert.Equal ("7.70", sent.Descendants ("VAT-AMOUNT").Single ().Value);
            Assert.Equal ("JVBERi0xLjQKJSVFT0YK", sent.Descendants ("Back-Pack-Container").Single ().Value);

            var status = GetAllShipmentData ("TEST:" + TestServices.User, TestServices.Password).Single (x => x.DocumentID == "0000000001");
            Assert.Equal (PayNetStatus.Ok, status.StatusCode);
            // A second fetch no longer lists the document, so fetching also confirms the answers
            // and each answer comes back once.
            Assert.DoesNotContain (GetAllShipmentData ("TEST:" + TestServices.User, TestServices.Password), x => x.DocumentID == "0000000001");
        }

        [Fact]
        public void WrongPasswordIsRefusedAndARejectedShipmentReadsAsError()
        {
            // Uploads a document with no known invoice root, which produces an error answer.
            new PayNetClient (null) { UserName = TestServices.User, Password = TestServices.Password }.Upload ("<NotAnInvoice/>");

            // A wrong password yields no saved answers rather than an exception.
            Assert.Empty (GetAllShipmentData (TestServices.User, "wrong"));
            var status = GetAllShipmentData (TestServices.User, TestServices.Password).Single (x => x.ErrorText == "Unknown document NotAnInvoice");
            Assert.Equal (PayNetStatus.Error, status.StatusCode);
        }

        [Fact]
        public void InvoiceWithoutPdfIsReportedAndLoggedAsFailed()
        {
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), "41010000000000001", "0000000002", "41100000000000090", withPdf: false);
            var engine = new PayNetEngine (null, TestServices.User, TestServices.Password, "41010000000000001");
            engine.UploadCresusInvoices (new[] { path });

            // Without a PDF the report opens a message box, which ClosingMessageBoxes closes so
            // that the test does not block.
            Assert.Contains ("Crésus - Paynet", TestServices.ClosingMessageBoxes (engine.ReportResults));
            Assert.Equal ("0000000002;0\r\n", File.ReadAllText (path + ".log"));
        }

        [Fact]
        public void LogTakesTheInvoiceIdFromTheFileNameNotTheFolder()
        {
            // The folder name holds an underscore, like the biller_transaction file name, to check
            // that the id is read from the file name only.
            var folder = Directory.CreateDirectory (Path.Combine (TestServices.NewFolder (), "in_box")).FullName;
            var path = TestServices.WriteInvoice (folder, "41010000000000001", "0000000003", "41100000000000090", withPdf: false);
            var engine = new PayNetEngine (null, TestServices.User, TestServices.Password, "41010000000000001");
            engine.UploadCresusInvoices (new[] { path });

            TestServices.ClosingMessageBoxes (engine.ReportResults);
            Assert.Equal ("0000000003;0\r\n", File.ReadAllText (path + ".log"));
        }

        [Fact]
        public void AmountsAreWrittenWithAPeriodWhateverTheCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, yet the resolver must still give 107.70. The
            // previous culture is restored in finally for later tests on this thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo ("de-DE");
            try
            {
                var resolver = new XmlInvoiceResolver ();
                resolver.Add ("@amount", 107.7m);

                Assert.Equal ("107.70", resolver.Resolve ("@amount"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ConfirmationRepliesAreReadAndOtherDocumentsRefused()
        {
            var xml = XDocument.Parse (@"<XML-FSCM-CONFIRMATION-2003A><CONFIRMATION><CONFIRMATION-STATUS>
  <ORIGINAL-MESSAGE><IC-Ref>77</IC-Ref></ORIGINAL-MESSAGE>
  <MESSAGE-STATUS Status-Code=""NOK""><ERROR-INFO><Error-Code>12</Error-Code><Error-Text>Unknown payer</Error-Text></ERROR-INFO></MESSAGE-STATUS>
</CONFIRMATION-STATUS></CONFIRMATION></XML-FSCM-CONFIRMATION-2003A>");

            // NOK maps to Error; the document id comes from IC-Ref, and the code and text come
            // from ERROR-INFO. Any other root element throws InvalidOperationException.
            var status = PayNetManager.GetShipmentStatus ("5", xml);

            Assert.Equal (new object[] { PayNetStatus.Error, "77", "12", "Unknown payer" }, new object[] { status.StatusCode, status.DocumentID, status.ErrorCode, status.ErrorText });
            Assert.Throws<System.InvalidOperationException> (() => PayNetManager.GetShipmentStatus ("6", XDocument.Parse ("<Other/>")));
        }
    }
}
