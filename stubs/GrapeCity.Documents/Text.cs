// Stand-in for GrapeCity.Documents.Text (Font, TextFormat, TextLayout): text wrapped and drawn with Skia fonts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace GrapeCity.Documents.Text
{
    public enum TextAlignment
    {
        Leading,
        Trailing,
        Center,
        Justified,
        Distributed,
    }

    public enum WrapMode
    {
        WordWrap,
        CharWrap,
        NoWrap,
    }

    public sealed class Font
    {
        private Font(SKTypeface typeface)
        {
            Typeface = typeface;
        }

        internal SKTypeface Typeface { get; }

        public string FontFamilyName => Typeface.FamilyName;

        /// <summary>
        /// Never read in this stub; in GrapeCity it turns on caching of glyph bitmaps.
        /// </summary>
        public bool UseBitmapCache { get; set; }

        /// <summary>Loads a TrueType/OpenType font; a negative index takes the first face.</summary>
        public static Font FromStream(Stream stream, int index)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var typeface = SKTypeface.FromStream(stream, Math.Max(0, index))
                ?? throw new ArgumentException("Font data could not be read", nameof(stream));
            return new Font(typeface);
        }
    }

    public sealed class TextFormat
    {
        public Font Font { get; set; }

        public float FontSize { get; set; } = 12;

        public bool FontSizeInGraphicUnits { get; set; }

        public Color ForeColor { get; set; } = Color.Black;

        public bool FontBold { get; set; }

        /// <summary>Size in graphic units (1/96 inch); otherwise FontSize is in points.</summary>
        internal SKFont CreateSkiaFont()
        {
            var size = FontSizeInGraphicUnits ? FontSize : FontSize * 96f / 72f;
            var font = new SKFont(Font?.Typeface ?? SKTypeface.Default, size);
            font.Embolden = FontBold && !(Font?.Typeface.IsBold ?? false);
            return font;
        }
    }

    /// <summary>Lays out appended runs into lines no wider than MaxWidth; all lengths are in graphic units.</summary>
    public sealed class TextLayout
    {
        private readonly List<(string text, TextFormat format)> runs = new List<(string, TextFormat)>();
        private readonly List<(string text, float width)> lines = new List<(string, float)>();
        private SKFont font;
        private TextFormat format;

        public float? MaxWidth { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public WrapMode WrapMode { get; set; }

        public float ContentHeight { get; private set; }

        public void Append(string text, TextFormat format)
        {
            runs.Add((text ?? string.Empty, format ?? new TextFormat()));
        }

        /// <summary>Breaks the text into lines (the argument asks for a full layout; there is only one kind here).</summary>
        public void PerformLayout(bool recalculateGlyphs)
        {
            lines.Clear();
            font?.Dispose();
            // Only the first run's format is used for the whole text, so later runs lose their own
            // font, size and colour, unlike GrapeCity, which lays out each run with its own
            // format.
            format = runs.Count > 0 ? runs[0].format : new TextFormat();
            font = format.CreateSkiaFont();
            var text = string.Concat(runs.Select(run => run.text));
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
                BreakParagraph(paragraph);
            ContentHeight = lines.Count * font.Spacing;
        }

        private void BreakParagraph(string paragraph)
        {
            var limit = MaxWidth ?? float.MaxValue;
            var line = string.Empty;
            var pieces = WrapMode == WrapMode.CharWrap
                ? paragraph.Select(c => c.ToString())
                : paragraph.Split(' ').Select((word, i) => i == 0 ? word : " " + word);
            foreach (var piece in pieces)
            {
                var candidate = line + piece;
                if (line.Length > 0 && WrapMode != WrapMode.NoWrap && font.MeasureText(candidate) > limit)
                {
                    lines.Add((line, font.MeasureText(line)));
                    line = piece.TrimStart(' ');
                }
                else
                {
                    line = candidate;
                }
            }

            lines.Add((line, font.MeasureText(line)));
        }

        internal void Draw(SKCanvas canvas, PointF origin, bool antiAlias)
        {
            if (font == null)
                PerformLayout(true);
            using (var paint = new SKPaint { Color = new SKColor(format.ForeColor.R, format.ForeColor.G, format.ForeColor.B, format.ForeColor.A), IsAntialias = antiAlias })
            {
                font.Edging = antiAlias ? SKFontEdging.Antialias : SKFontEdging.Alias;
                var y = origin.Y - font.Metrics.Ascent;
                foreach (var (text, width) in lines)
                {
                    var x = origin.X;
                    // Justified and Distributed fall through to leading alignment here, while
                    // GrapeCity stretches such lines to the full width.
                    if (MaxWidth.HasValue && TextAlignment == TextAlignment.Trailing)
                        x += MaxWidth.Value - width;
                    else if (MaxWidth.HasValue && TextAlignment == TextAlignment.Center)
                        x += (MaxWidth.Value - width) / 2;
                    canvas.DrawText(text, x, y, font, paint);
                    y += font.Spacing;
                }
            }
        }
    }
}
