/*
 * Releases the record's font family first, then its font collection.
 */
namespace SwissQRInvoice.Generation.Internal
{
    internal partial class GDIFontRecord
    {
        public void Dispose()
        {
            this.FontFamily.Dispose();
            this.Collection.Dispose();
        }
    }
}
