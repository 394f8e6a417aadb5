/*
 * Pairs a GcImaging font with the style the loader assigned to it. It matches when both the font's
 * family name and that style are equal. Each read of Font returns a new wrapper around the same
 * font object.
 */
using GrapeCity.Documents.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal class GrapeCityRecord : IFontRecord
    {
        public System.Drawing.FontStyle Style { get; }

        public Font GrapeCityFont { get; }

        public IFont Font => new GrapeCityFont(this.GrapeCityFont);

        public GrapeCityRecord(Font grapeCityFont, System.Drawing.FontStyle style)
        {
            this.Style = style;
            this.GrapeCityFont = grapeCityFont;
        }

        public void Dispose()
        { }

        public bool Match(string name, System.Drawing.FontStyle style)
        {
            return this.GrapeCityFont.FontFamilyName == name && this.Style == style;
        }
    }
}
