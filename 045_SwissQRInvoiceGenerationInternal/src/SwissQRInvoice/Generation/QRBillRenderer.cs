/*
 * Public entry point that renders a Swiss QR invoice as a PNG. The constructor loads the chosen
 * family in Regular and Bold through a GcImaging font loader and builds one string rendering
 * factory that every Render call reuses. Render checks its arguments, logs a line and picks
 * localized messages. It then creates a surface sized for the bill plus a mode-dependent top
 * margin, draws frame lines and both sections, and saves to the stream. Debug output goes to a
 * directory given at construction.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using SwissQRInvoice.Generation.Internal;
using SwissQRInvoice.Generation.Internal.Drawers;
using SwissQRInvoice.Model;

namespace SwissQRInvoice.Generation
{
    public sealed class QRBillRenderer : IDisposable, IQRBillRenderer
    {
        /// <summary>
        /// The lock is static, so renderers that log to the same directory append their lines one
        /// at a time.
        /// </summary>
        private static readonly object DebugLogExclusion = new object();

        public QRBillRenderer()
            : this(DefaultFontFamily, DefaultDpi)
        {
        }

        /// <summary>
        /// Only this overload replaces a null family with the default. The two- and three-argument
        /// constructors pass null on to the loader.
        /// </summary>
        public QRBillRenderer(string fontFamily)
            : this(fontFamily ?? DefaultFontFamily, DefaultDpi)
        {
        }

        public QRBillRenderer(int dpi)
            : this(DefaultFontFamily, dpi)
        {
        }

        public QRBillRenderer(string fontFamily, int dpi)
            : this(fontFamily, dpi, null)
        {
        }

        public QRBillRenderer(string fontFamily, int dpi, string path)
        {
            this.dpi = dpi;

            fontLoader = new GrapeCityFontLoader();
            this.path = path;

            // Both styles are fetched here, so a family that is not among the embedded fonts, or a
            // null name, makes construction throw. The GcImaging loader cannot create other fonts.
            var regular = this.fontLoader.GetFont(fontFamily, System.Drawing.FontStyle.Regular);
            var bold = this.fontLoader.GetFont(fontFamily, System.Drawing.FontStyle.Bold);

            this.stringRenderingFactory = new GrapeCityStringRenderingFactory(regular, bold);

            // This runs after path is assigned. With a null or missing directory it writes
            // nothing.
            DebugLog("Started");
        }


        /// <summary>
        /// Write DebugLog file in the selected QRBillRenderer path
        /// It's a no-op if the path is null or if the directory does not exist
        /// </summary>
        /// <param name="message">The message to log</param>
        public void DebugLog(string message)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(message))
                return;

            if (!Directory.Exists(path))
                return;

            // Each line holds the local time in invariant year-month-day hours-minutes-seconds
            // form, a colon, the message and a newline.
            var content = $"{DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)}: {message}\n";

            var filename = Path.Combine(path, "qr-invoice-gen.log");

            lock (DebugLogExclusion)
                File.AppendAllText(filename, content);
        }

        /// <summary>
        /// Store a debug file containing a json payload
        /// It's a no-op if the path is null or if the directory does not exist
        /// </summary>
        /// <param name="name">The name of the json file</param>
        /// <param name="payload">The payload content to persist</param>
        public void DebugSaveJson(string name, string payload)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(name))
                return;

            if (!Directory.Exists(path))
                return;

            var filename = Path.Combine(path, name);

            // An existing file with the same name is overwritten, not appended to.
            File.WriteAllText(filename, payload);
        }

        /// <summary>
        /// Render asynchronously the QR Invoice
        /// </summary>
        /// <param name="dpi">The override the current dpi on the renderer</param>
        public Task RenderAsync(
            SwissQRInvoicePayload invoice,
            string locale,
            QRBillRenderingMode mode,
            Stream outputStream,
            int? dpi = null)
        {
            // Rendering runs synchronously into memory before any task exists; only the copy to
            // outputStream is asynchronous.
            using (var stream = new MemoryStream())
            {
                Render(invoice, locale, mode, stream, dpi);

                // Rewinds the stream so the copy starts at the first PNG byte, not at the end
                // position left by writing.
                stream.Position = 0;

                return stream.CopyToAsync(outputStream);
            }
        }

        /// <summary>
        /// Render the Swiss Invoice and send bytes to the stream
        /// </summary>
        /// <param name="invoice">The Swiss Invoice object</param>
        /// <param name="locale">The language of the invoice: de-CH, fr-CH, it-CH</param>
        /// <param name="mode">The rendering mode: display, print</param>
        /// <param name="outputStream">The stream receiving the bytes</param>
        /// <param name="dpi">The override the current dpi on the renderer</param>
        public void Render(
            SwissQRInvoicePayload invoice,
            string locale,
            QRBillRenderingMode mode,
            Stream outputStream,
            int? dpi = null)
        {
            // These checks sit outside the try, so null arguments surface as ArgumentNullException
            // and are not wrapped.
            if (invoice == null)
                throw new ArgumentNullException(nameof(invoice));

            if (locale == null)
                throw new ArgumentNullException(nameof(locale));

            if (outputStream == null)
                throw new ArgumentNullException(nameof(outputStream));

            try
            {
                {
                    // The line is tab-separated: mode, reference type, amount and reference. An
                    // exception here, like any other in the block, becomes a ServerException.
                    var log = $"{mode}\t{invoice.ReferenceType.Value}\t{invoice.Amount.Value}\t{invoice.Reference.Value}";
                    this.DebugLog(log);
                }

                var messages = Messages.GetMessages(locale);

                var width = Width;
                // Display adds no margin, so its surface is 210 by 105. Every other mode gets a
                // height of 110.
                var height = Height + GetTopMargin(mode);

                // A dpi given to this call overrides the constructor's value for this image only.
                using (var s = new QRBaseDrawer(CanvasType.GrapeCity, width, height, dpi ?? this.dpi, this.stringRenderingFactory, mode))
                {
                    // Clearing comes first, so the None mode, which Draw skips, still yields a
                    // blank white image.
                    s.Clear();
                    Draw(s, invoice, mode, messages);
                    s.Save(outputStream);
                }
            }
            catch (Exception ex)
            {
                // Every failure after the argument checks is rethrown with the code
                // "GenerationError", with the original exception passed along.
                throw new ServerException("Failed to generate QR bill image", "GenerationError", null, ex);
            }
        }

        public void Dispose()
        {
            // The factory was built from the loader's fonts, so it is released before the loader.
            this.stringRenderingFactory.Dispose();
            this.fontLoader.Dispose();
        }

        /// <summary>
        /// Only Display returns 0. Every other mode, None included, gets a margin of 5.
        /// </summary>
        private static int GetTopMargin(QRBillRenderingMode mode)
        {
            // No top margin if mode is Display
            if (mode == QRBillRenderingMode.Display)
                return 0;
            else
                return TopMargin;
        }

        private static void Draw(
            QRBaseDrawer graphicSurface,
            SwissQRInvoicePayload invoice,
            QRBillRenderingMode mode,
            Messages messages
        )
        {
            if (mode == QRBillRenderingMode.None)
                return;

            var topMargin = GetTopMargin(mode);

            if (mode == QRBillRenderingMode.Pdf)
            {
                graphicSurface.DrawDashedLine(System.Drawing.Color.Black, ReceiptSectionWidth, topMargin, 0, Height, 0.75);
                graphicSurface.DrawDashedLine(System.Drawing.Color.Black, 0, topMargin, Width, 0, 0.75);
                graphicSurface.DrawScissors(32, topMargin, Orientation.Horizontal);
                graphicSurface.DrawScissors(ReceiptSectionWidth, topMargin + 85, Orientation.Vertical);
            }

            // Display outlines the whole bill with a solid border of width 1 and separates the
            // receipt from the payment part with a dashed line.
            if (mode == QRBillRenderingMode.Display)
            {
                graphicSurface.DrawRectangle(System.Drawing.Color.Black, 0, topMargin, Width, Height, 1);
                graphicSurface.DrawDashedLine(System.Drawing.Color.Black, ReceiptSectionWidth, topMargin, 0, Height, 0.75);
            }

            // The receipt spans x 0 to 62 and the payment part x 62 to 210, a width of 148. Both
            // start at topMargin and share the same height.
            new ReceiptSectionDrawer(graphicSurface, messages, 0, topMargin, ReceiptSectionWidth, Height).Draw(invoice);
            new PaymentSectionDrawer(graphicSurface, messages, ReceiptSectionWidth, topMargin, PaymentSectionWidth, Height).Draw(invoice);
        }

        void IQRBillRenderer.Render(string invoice, string locale, QRBillRenderingMode mode, Stream stream, int? dpi)
        {
            // The raw payload is parsed before Render's try, so parse errors reach the caller
            // unwrapped.
            this.Render(SwissQRInvoicePayload.FromRaw(invoice), locale, mode, stream, dpi);
        }

        public const string DefaultFontFamily = "Liberation Sans";
        public const int DefaultDpi = 600;

        private const int TopMargin = 5;
        private const int Width = 210;
        private const int Height = 105;
        private const int ReceiptSectionWidth = 62;
        /// <summary>
        /// 210 minus 62 gives 148, so the two sections together fill the full width.
        /// </summary>
        private const int PaymentSectionWidth = Width - ReceiptSectionWidth;

        private readonly int dpi;
        private readonly FontLoader fontLoader;
        private readonly StringRenderingFactory stringRenderingFactory;
        private readonly string path;
    }
}
