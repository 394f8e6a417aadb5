/*
 * Keeps a shared cache of fonts for the renderers. The constructor loads four embedded font files,
 * two tagged Regular and two tagged Bold, through the subclass's LoadRecord. GetFont resolves a
 * family name and style against those records first, then against fonts it created earlier, and
 * only then asks the subclass to CreateFont. One lock guards every lookup and insertion. Dispose
 * releases the created fonts before the records and empties both lists.
 */
using System;
using System.Collections.Generic;

namespace SwissQRInvoice.Generation.Internal
{
    internal abstract class FontLoader : IDisposable
    {
        /// <summary>
        /// LoadRecord is abstract and runs here, before any subclass constructor body. An override
        /// must not depend on state that a subclass sets in its own constructor.
        /// </summary>
        public FontLoader()
        {
            this.records = new List<IFontRecord>();
            this.fonts = new List<IFont>();

            // Preload internal fonts and create Regular and Bold font variants
            records.Add(this.LoadRecord("Fonts.FrutigerNextLt-Regular.ttf", System.Drawing.FontStyle.Regular));
            records.Add(this.LoadRecord("Fonts.FrutigerNextLt-Bold.ttf", System.Drawing.FontStyle.Bold));

            records.Add(this.LoadRecord("Fonts.LiberationSans-Regular.ttf", System.Drawing.FontStyle.Regular));
            records.Add(this.LoadRecord("Fonts.LiberationSans-Bold.ttf", System.Drawing.FontStyle.Bold));
        }

        public IFont GetFont(string name, System.Drawing.FontStyle style)
        {
            lock (this.exclusion)
            {
                // Records match on both name and the style they were tagged with at load time, so
                // a Bold request never returns the Regular record of the same family.
                foreach (var record in this.records)
                {
                    if (record.Match(name, style))
                        return record.Font;
                }

                // Created fonts match on name alone, so once a family has been created, a request
                // for any style returns that same instance.
                foreach (var font in this.fonts)
                {
                    if (font.Match(name))
                        return font;
                }

                // A name seen for the first time is created once and kept for reuse. If CreateFont
                // throws, the list stays unchanged.
                var fs = this.CreateFont(name);
                this.fonts.Add(fs);
                return fs;
            }
        }

        public void Dispose()
        {
            this.fonts.ForEach(x => x.Dispose());
            this.fonts.Clear();

            this.records.ForEach(x => x.Dispose());
            this.records.Clear();
        }

        protected abstract IFontRecord LoadRecord(string key, System.Drawing.FontStyle style);

        protected abstract IFont CreateFont(string name);

        private readonly List<IFontRecord> records;
        private readonly List<IFont> fonts;
        private readonly object exclusion = new object();
    }
}
