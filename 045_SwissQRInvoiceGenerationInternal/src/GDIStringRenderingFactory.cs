/*
 * Builds GDI+ string renderings from the family name of a GDIFont, the size in a
 * GDIStringRenderingInfo and a style. The System.Drawing.Font constructor used here measures that
 * size in points.
 */
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GDIStringRenderingFactory : StringRenderingFactory
    {
        public GDIStringRenderingFactory(IFont fontRegular, IFont fontBold)
        : base(fontRegular, fontBold) {}

        protected override IStringRendering CreateStringRendering(IFont font, StringRenderingInfo info, System.Drawing.FontStyle style)
        {
            var ginfo = info as GDIStringRenderingInfo;

            return new GDIStringRendering(
                new System.Drawing.Font((font as GDIFont)?.FontFamily.Name,
                ginfo.Size,
                style
            ));
        }
    }
}
