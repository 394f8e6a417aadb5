/*
 * Carries a GDI+ Font for text drawing and reports that font's own style. Dispose does nothing, so
 * the Font is not released here.
 */
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GDIStringRendering : IStringRendering
    {
        System.Drawing.FontStyle IStringRendering.Style => this.Font.Style;

        public GDIStringRendering(System.Drawing.Font font)
        {
            this.Font = font;
        }

        public System.Drawing.Font Font { get; }

        public void Dispose()
        {
        }
    }
}
