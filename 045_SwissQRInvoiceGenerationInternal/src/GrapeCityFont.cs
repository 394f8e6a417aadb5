/*
 * Wraps a GcImaging font, turns on its bitmap glyph cache and matches by family name. Dispose is
 * empty; the Font object is shared with the record that produced this wrapper.
 */
using GrapeCity.Documents.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal class GrapeCityFont : IFont
    {
        public Font Font { get; }

        public GrapeCityFont(Font font)
        {
            this.Font = font;
            this.Font.UseBitmapCache = true;
        }

        public void Dispose()
        {
        }

        public bool Match(string name)
        {
            return this.Font.FontFamilyName == name;
        }
    }
}
