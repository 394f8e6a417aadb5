/*
 * Declares QR-bill rendering to bytes from raw invoice text or from JSON in a given locale, with
 * an optional SwissQRInvoice rendering mode and dpi. GetRenderingVersion reports the renderer's
 * version as a string.
 */
using Quanotra.Banking.Base.Config;
using SwissQRInvoice.Generation;

namespace Quanotra.Banking.Business.QRBill
{
    public interface IQRBillGenerator
    {
        byte[] GenerateFromRaw(
            IUserConfig config,
            string invoice,
            string locale,
            QRBillRenderingMode mode = default,
            int? dpi = null
        );

        byte[] GenerateFromJson(
            IUserConfig config,
            string json,
            string locale,
            QRBillRenderingMode mode = default,
            int? dpi = null
        );

        string GetRenderingVersion();
    }
}
