/*
 * Wraps a GDI+ font family so it can be matched by family name and disposed together with the
 * family it holds.
 */
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal class GDIFont : IFont
    {
        public FontFamily FontFamily { get; }

        public GDIFont(FontFamily fontFamily)
        {
            this.FontFamily = fontFamily;
        }

        public void Dispose()
        {
            this.FontFamily.Dispose();
        }

        public bool Match(string name)
        {
            return this.FontFamily.Name == name;
        }
    }
}
