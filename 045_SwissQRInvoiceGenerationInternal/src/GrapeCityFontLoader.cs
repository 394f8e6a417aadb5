/*
 * GcImaging backend of the font loader. Only embedded fonts are available, because CreateFont
 * always throws. Asking for any family not among the loaded records therefore fails with
 * NotImplementedException.
 */
using System;
using System.IO;
using System.Reflection;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GrapeCityFontLoader : FontLoader
    {
        public GrapeCityFontLoader()
        {
        }

        protected override IFont CreateFont(string name)
        {
            throw new NotImplementedException("Cannot create empty font with GrapeCity");
        }

        protected override IFontRecord LoadRecord(string key, System.Drawing.FontStyle style)
        {
            var assembly = typeof(Resources).GetTypeInfo().Assembly;

            // A key such as "Fonts.LiberationSans-Bold.ttf" is looked up as
            // "SwissQRInvoice.Generation.Resources.Fonts.LiberationSans-Bold.ttf" in the assembly
            // that contains Resources. The stream is disposed when the method returns.
            using (Stream stream = assembly.GetManifestResourceStream("SwissQRInvoice.Generation.Resources." + key))
            {
                return new GrapeCityRecord(GrapeCity.Documents.Text.Font.FromStream(stream, -1), style);
            }
        }
    }
}
