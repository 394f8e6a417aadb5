/*
 * Renders Swiss QR-bills to PNG through IQRBillGenerator and decodes the QR code back with
 * SkiaSharp and ZXing to compare it with the expected raw payload. The raw path must keep the text
 * exactly. The JSON path must produce the same text from spaced, lowercase input. A QR reference
 * on a plain IBAN, and input that is not JSON, are each refused with their own exception type.
 */
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.QRBill;
using SkiaSharp;
using SwissQRInvoice.Generation;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Quanotra.Banking.Business.Implementation.Tests
{
    public class QRBillTests : Fixture
    {
        /// <summary>
        /// Raw payload lines joined by CR LF: header, version, coding type, creditor account and
        /// address, seven empty ultimate-creditor lines, amount and currency, debtor, QRR
        /// reference, message and the EPD trailer.
        /// </summary>
        private static readonly string Bill = string.Join("\r\n",
            "SPC", "0200", "1", "CH4431999123000889012",
            "S", "Robert Schneider AG", "Rue du Lac", "1268", "2501", "Biel", "CH",
            "", "", "", "", "", "", "",
            "1949.75", "CHF",
            "S", "Pia-Maria Rutschmann-Schnyder", "Grosse Marktgasse", "28", "9400", "Rorschach", "CH",
            "QRR", "210000000003139471430009017", "Order of 15 June 2020", "EPD");

        private static string DecodeQRCode(byte[] png)
        {
            // The decoded bitmap is copied to BGRA8888 so its bytes match the BGRA32 layout given
            // to the luminance source.
            using var bitmap = SKBitmap.Decode(png).Copy(SKColorType.Bgra8888);
            var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = new[] { BarcodeFormat.QR_CODE }, TryHarder = true } };
            // Returns null when no code is found, which then fails the equality check.
            return reader.Decode(source)?.Text;
        }

        [Fact]
        public void RawText_IsRenderedToAPngHoldingIt()
        {
            var png = Get<IQRBillGenerator>().GenerateFromRaw(Config, Bill, "de", QRBillRenderingMode.Pdf, 150);
            Assert.Equal(Bill, DecodeQRCode(png));
        }

        [Fact]
        public void Json_IsWrittenAsTheRawTextItStandsFor()
        {
            var json = @"{ ""Account"": ""CH44 3199 9123 0008 8901 2"",
                ""Creditor"": { ""Name"": ""Robert Schneider AG"", ""StreetOrAddressLine1"": ""Rue du Lac"", ""BuildingNumberOrAddressLine2"": ""1268"", ""PostalCode"": ""2501"", ""Town"": ""Biel"", ""Country"": ""ch"" },
                ""Amount"": 1949.75, ""Currency"": ""CHF"",
                ""UltimateDebtor"": { ""Name"": ""Pia-Maria Rutschmann-Schnyder"", ""StreetOrAddressLine1"": ""Grosse Marktgasse"", ""BuildingNumberOrAddressLine2"": ""28"", ""PostalCode"": ""9400"", ""Town"": ""Rorschach"", ""Country"": ""CH"" },
                ""Reference"": ""21 00000 00003 13947 14300 09017"", ""UnstructuredMessage"": ""Order of 15 June 2020"" }";
            var png = Get<IQRBillGenerator>().GenerateFromJson(Config, json, "fr", QRBillRenderingMode.Full, 150);
            // The spaced IBAN, lowercase country and spaced reference must come out in the
            // compact, uppercase form of the raw payload, with QRR as the reference type.
            Assert.Equal(Bill, DecodeQRCode(png));
        }

        [Fact]
        public void QrReference_NeedsAQrIban()
        {
            var plainIban = Bill.Replace("CH4431999123000889012", "CH5604835012345678009");
            // The swapped-in IBAN is not a QR-IBAN but keeps the QRR reference. The generator
            // rejects this with the InvalidCreditorIban code prefixed by BusinessQRBill.
            var ex = Assert.Throws<QRBillException>(() => Get<IQRBillGenerator>().GenerateFromRaw(Config, plainIban, "it", QRBillRenderingMode.Full, 150));
            Assert.Equal("BusinessQRBill" + QRBillException.Errors.InvalidCreditorIban, ex.ErrorCode);
            // Called without rendering mode and size, so both parameters have defaults. Text that
            // is not JSON fails with the generation library's QRGenerationException.
            Assert.Throws<QRGenerationException>(() => Get<IQRBillGenerator>().GenerateFromJson(Config, "not json", "fr"));
        }
    }
}
