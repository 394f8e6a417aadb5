/*
 * Holds the GcImaging text format that DrawString appends text with, together with the style it
 * was made for. The style is exposed only through the interface, and Dispose has nothing to
 * release.
 */
using GrapeCity.Documents.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal class GrapeCityStringRendering : IStringRendering
    {
        private System.Drawing.FontStyle style { get; }

        System.Drawing.FontStyle IStringRendering.Style
            => this.style;

        public GrapeCityStringRendering(TextFormat textFormat, System.Drawing.FontStyle style)
        {
            this.TextFormat = textFormat;
            this.style = style;
        }

        public TextFormat TextFormat { get; }

        public void Dispose()
        {
        }
    }
}
