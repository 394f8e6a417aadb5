/*
 * Pairs a private font collection with the style that the loader tagged it with. The family name
 * is read from the collection's first family, not from the file name, and a match needs both name
 * and style to be equal. Each read of Font wraps the same FontFamily in a new GDIFont.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal partial class GDIFontRecord : IFontRecord
    {
        public string Name
        {
            get => this.Collection.Families[0].Name;
        }

        public System.Drawing.FontStyle Style { get; }

        public System.Drawing.Text.PrivateFontCollection Collection { get; }

        public IntPtr MemoryBuffer { get; }

        public FontFamily FontFamily { get; }

        public IFont Font
        {
            get => new GDIFont(this.FontFamily);
        }

        public GDIFontRecord(PrivateFontCollection collection, System.Drawing.FontStyle style, IntPtr memoryBuffer = default)
        {
            this.Style = style;
            this.Collection = collection ?? throw new ArgumentNullException(nameof(collection));
            this.MemoryBuffer = memoryBuffer;

            // This must run after Collection is assigned, because Name reads from the collection.
            this.FontFamily = new FontFamily(Name, this.Collection);
        }

        public bool Match(string name, System.Drawing.FontStyle style)
        {
            return this.Name == name && this.Style == style;
        }
    }
}
