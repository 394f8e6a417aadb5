// Stand-in for GrapeCity.Documents.Drawing (Pen, DashStyle, SolidBrush, Image): plain values read by the Skia drawing.
using System.Drawing;
using System.Linq;
using GrapeCity.Documents.Imaging;
using SkiaSharp;

namespace GrapeCity.Documents.Drawing
{
    public enum DashStyle
    {
        Solid,
        Dash,
        Dot,
    }

    public enum PenLineCap
    {
        Flat,
        Square,
        Round,
    }

    public sealed class Pen
    {
        public Pen(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public float Width { get; set; } = 1;

        public DashStyle DashStyle { get; set; }

        public float DashOffset { get; set; }

        public PenLineCap LineCap { get; set; }

        /// <summary>Dash and gap lengths in graphic units.</summary>
        public float[] DashPattern { get; set; }

        internal float[] GetIntervals()
        {
            if (DashPattern != null && DashPattern.Length >= 2)
                return DashPattern.Length % 2 == 0 ? DashPattern : DashPattern.Concat(DashPattern).ToArray();
            switch (DashStyle)
            {
                case DashStyle.Dash:
                    return new[] { Width * 3, Width * 2 };
                case DashStyle.Dot:
                    return new[] { Width, Width * 2 };
                default:
                    return null;
            }
        }
    }

    public sealed class SolidBrush
    {
        public SolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    /// <summary>An encoded image (PNG, JPEG, ...) decoded by Skia.</summary>
    public sealed class Image
    {
        private readonly byte[] bytes;

        private Image(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public static Image FromBytes(byte[] bytes)
        {
            return new Image(bytes);
        }

        /// <summary>Encoded images carry no resolution here, so the bitmap gets 96 dpi.</summary>
        public GcBitmap ToGcBitmap()
        {
            var decoded = SKBitmap.Decode(bytes) ?? throw new System.ArgumentException("Image data could not be decoded");
            var bgra = decoded.Copy(SKColorType.Bgra8888);
            decoded.Dispose();
            return new GcBitmap(bgra, 96, 96);
        }
    }
}
