/*
 * Checks that QRBillRenderer.Render, given a valid bill and the locale "xx-ch", throws a
 * ServerException with code GenerationError that wraps an inner ServerException with code
 * InvalidLocale.
 */
using System.IO;
using SkiaSharp;
using SwissQRInvoice.Model;
using Xunit;
using ZXing;
using ZXing.Common;

namespace SwissQRInvoice.Generation.Tests
{
    public class QRBillRendererTests
    {
        /// <summary>
        /// Swiss QR bill lines joined by CRLF: header, version and coding, an IBAN, the creditor,
        /// an empty ultimate creditor, amount and currency, the debtor, then a QRR reference, a
        /// message and the trailer.
        /// </summary>
        private static readonly string Bill = string.Join("\r\n",
            "SPC", "0200", "1", "CH4431999123000889012",
            "S", "Robert Schneider AG", "Rue du Lac", "1268", "2501", "Biel", "CH",
            "", "", "", "", "", "", "",
            "1949.75", "CHF",
            "S", "Pia-Maria Rutschmann-Schnyder", "Grosse Marktgasse", "28", "9400", "Rorschach", "CH",
            "QRR", "210000000003139471430009017", "Order of 15 June 2020", "EPD");

        [Fact]
        public void Render_ReportsAnUnknownLocale()
        {
            using var renderer = new QRBillRenderer();
            var ex = Assert.Throws<ServerException>(() => renderer.Render(SwissQRInvoicePayload.FromRaw(Bill), "xx-ch", QRBillRenderingMode.Full, new MemoryStream(), 150));
            Assert.Equal("GenerationError", ex.ErrorCode);
            Assert.Equal("InvalidLocale", Assert.IsType<ServerException>(ex.InnerException).ErrorCode);
        }
    }
}
