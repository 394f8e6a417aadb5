using System.IO;

namespace SwissQRInvoice.Generation
{
    /// <summary>
    /// Renders a QR bill from its raw text into the stream.
    /// </summary>
    public interface IQRBillRenderer
    {
        void Render(string invoice, string locale, QRBillRenderingMode mode, Stream stream, int? dpi);
    }
}
