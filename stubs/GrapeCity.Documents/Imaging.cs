// Stand-in for GrapeCity.Documents.Imaging (GcBitmap, GcBitmapGraphics): a Skia bitmap drawn in 1/96 inch graphic units.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using SkiaSharp;

namespace GrapeCity.Documents.Imaging
{
    public enum InterpolationMode
    {
        NearestNeighbor,
        Downscale,
    }

    public sealed class BitmapRenderer
    {
        /// <summary>
        /// Never read in this stub, so drawing always runs on one thread; in GcImaging this
        /// property turns on multithreaded rendering.
        /// </summary>
        public bool Multithreaded { get; set; }

        public bool Aliased { get; set; }
    }

    public sealed class GcBitmap : IDisposable
    {
        public static string LicenseKey { get; private set; }

        /// <summary>
        /// Only stores the key, and nothing here reads it, so output is the same with or without
        /// one; in GcImaging the key is what lifts the evaluation limits.
        /// </summary>
        public static void SetLicenseKey(string key)
        {
            LicenseKey = key;
        }

        internal SKBitmap Skia { get; }

        internal GcBitmap(SKBitmap skia, float dpiX, float dpiY)
        {
            Skia = skia;
            DpiX = dpiX;
            DpiY = dpiY;
        }

        public GcBitmap(int pixelWidth, int pixelHeight, bool opaque, float dpiX = 96, float dpiY = 96, bool hasAlpha = true)
            : this(new SKBitmap(new SKImageInfo(pixelWidth, pixelHeight, SKColorType.Bgra8888, opaque ? SKAlphaType.Opaque : SKAlphaType.Premul)), dpiX, dpiY)
        {
        }

        /// <summary>Copies 32-bit BGRA pixels from memory.</summary>
        public GcBitmap(IntPtr pixels, int pixelWidth, int pixelHeight, bool opaque, bool premultiplied, float dpiX, float dpiY)
            : this(pixelWidth, pixelHeight, opaque, dpiX, dpiY)
        {
            // The premultiplied flag is not used: the bytes go in unchanged, so straight-alpha
            // input lands unconverted in a premultiplied bitmap, where GcImaging would convert it.
            var bytes = new byte[pixelWidth * pixelHeight * 4];
            Marshal.Copy(pixels, bytes, 0, bytes.Length);
            Marshal.Copy(bytes, 0, Skia.GetPixels(), bytes.Length);
        }

        public int PixelWidth => Skia.Width;

        public int PixelHeight => Skia.Height;

        public float DpiX { get; }

        public float DpiY { get; }

        /// <summary>Width in graphic units (1/96 inch).</summary>
        public float Width => PixelWidth * 96f / DpiX;

        public float Height => PixelHeight * 96f / DpiY;

        public BitmapRenderer Renderer { get; private set; }

        public void EnsureRendererCreated()
        {
            Renderer ??= new BitmapRenderer();
        }

        public GcBitmapGraphics CreateGraphics(Color background)
        {
            Skia.Erase(background.ToSkia());
            return CreateGraphics();
        }

        public GcBitmapGraphics CreateGraphics()
        {
            EnsureRendererCreated();
            return new GcBitmapGraphics(this);
        }

        public GcBitmap Clip(Rectangle rect)
        {
            var result = new SKBitmap(new SKImageInfo(rect.Width, rect.Height, SKColorType.Bgra8888, Skia.AlphaType));
            using (var canvas = new SKCanvas(result))
                canvas.DrawBitmap(Skia, SKRect.Create(rect.X, rect.Y, rect.Width, rect.Height), SKRect.Create(rect.Width, rect.Height));
            return new GcBitmap(result, DpiX, DpiY);
        }

        public GcBitmap Resize(int pixelWidth, int pixelHeight, InterpolationMode mode)
        {
            var sampling = mode == InterpolationMode.NearestNeighbor
                ? new SKSamplingOptions(SKFilterMode.Nearest, SKMipmapMode.None)
                : new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);
            var result = Skia.Resize(new SKImageInfo(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), SKColorType.Bgra8888, Skia.AlphaType), sampling);
            return new GcBitmap(result, DpiX, DpiY);
        }

        public void SaveAsPng(Stream stream)
        {
            using (var data = Skia.Encode(SKEncodedImageFormat.Png, 100))
                data.SaveTo(stream);
        }

        public void Dispose()
        {
            Skia.Dispose();
        }
    }

    public sealed class GcBitmapGraphics : IDisposable
    {
        private readonly SKCanvas canvas;

        internal GcBitmapGraphics(GcBitmap bitmap)
        {
            Bitmap = bitmap;
            canvas = new SKCanvas(bitmap.Skia);
            canvas.Scale(bitmap.DpiX / 96f, bitmap.DpiY / 96f);
        }

        public GcBitmap Bitmap { get; }

        private bool AntiAlias => !(Bitmap.Renderer?.Aliased ?? false);

        public void FillRectangle(RectangleF rect, Color color)
        {
            using (var paint = new SKPaint { Color = color.ToSkia(), Style = SKPaintStyle.Fill, IsAntialias = AntiAlias })
                canvas.DrawRect(rect.ToSkia(), paint);
        }

        public void DrawRectangle(RectangleF rect, Color color, float width)
        {
            using (var paint = new SKPaint { Color = color.ToSkia(), Style = SKPaintStyle.Stroke, StrokeWidth = width, IsAntialias = AntiAlias })
                canvas.DrawRect(rect.ToSkia(), paint);
        }

        public void DrawLine(PointF start, PointF end, Pen pen)
        {
            using (var paint = new SKPaint { Color = pen.Color.ToSkia(), Style = SKPaintStyle.Stroke, StrokeWidth = pen.Width, IsAntialias = AntiAlias })
            {
                paint.StrokeCap = pen.LineCap == PenLineCap.Round ? SKStrokeCap.Round : pen.LineCap == PenLineCap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt;
                var intervals = pen.GetIntervals();
                if (intervals != null)
                    paint.PathEffect = SKPathEffect.CreateDash(intervals, pen.DashOffset);
                canvas.DrawLine(start.X, start.Y, end.X, end.Y, paint);
                paint.PathEffect?.Dispose();
            }
        }

        public void DrawImage(GcBitmap image, RectangleF bounds)
        {
            if (image == null)
                return;
            using (var skImage = SKImage.FromBitmap(image.Skia))
            using (var paint = new SKPaint { IsAntialias = AntiAlias })
                canvas.DrawImage(skImage, bounds.ToSkia(), new SKSamplingOptions(SKFilterMode.Nearest, SKMipmapMode.None), paint);
        }

        public TextLayout CreateTextLayout()
        {
            return new TextLayout();
        }

        public void DrawTextLayout(TextLayout layout, PointF origin)
        {
            layout.Draw(canvas, origin, AntiAlias);
        }

        public void Dispose()
        {
            canvas.Dispose();
        }
    }

    internal static class SkiaConversions
    {
        public static SKColor ToSkia(this Color color) => new SKColor(color.R, color.G, color.B, color.A);

        public static SKRect ToSkia(this RectangleF rect) => SKRect.Create(rect.X, rect.Y, rect.Width, rect.Height);
    }
}
