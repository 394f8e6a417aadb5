/*
 * Turns a font, a GrapeCityStringRenderingInfo and a style into a text format whose size is read
 * as graphic units. This matches the converted size that DrawString passes in.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GrapeCityStringRenderingFactory : StringRenderingFactory
    {
        public GrapeCityStringRenderingFactory(IFont fontRegular, IFont fontBold)
        : base(fontRegular, fontBold) {}

        protected override IStringRendering CreateStringRendering(IFont font, StringRenderingInfo info, System.Drawing.FontStyle style)
        {
            var gci = info as GrapeCityStringRenderingInfo;

            // FontBold is set only when the style is exactly Bold. A combined Bold | Italic
            // compares unequal and is not marked bold.
            return new GrapeCityStringRendering(
                new TextFormat
                {
                    Font = (font as GrapeCityFont)?.Font,
                    FontSize = gci.Size,
                    FontSizeInGraphicUnits = true,
                    ForeColor = gci.Color,
                    FontBold = (style == System.Drawing.FontStyle.Bold) ? true : false,
                }
            , style);
        }
    }
}
