/*
 * GDI+ backend of the font loader. Embedded fonts become private font collections, and any other
 * name is resolved as an installed family through the FontFamily constructor, which throws
 * ArgumentException when no family has that name.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GDIFontLoader : FontLoader
    {
        public GDIFontLoader()
        {
        }

        protected override IFont CreateFont(string name)
        {
            return new GDIFont(new FontFamily(name));
        }

        protected override IFontRecord LoadRecord(string key, System.Drawing.FontStyle style)
        {
            var content = Resources.GetBinary(key);
            var filename = System.IO.Path.GetTempFileName();

            // The resource bytes are written to a temporary file because AddFontFile accepts only
            // a path.
            File.WriteAllBytes(filename, content);

            var collection = new PrivateFontCollection();
            collection.AddFontFile(filename);

            return new GDIFontRecord(collection, style);
        }
    }
}
