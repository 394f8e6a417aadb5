/*
 * Draws an invoice image with GcImaging. One constructor makes a new opaque bitmap, checks its
 * resolution and clears it to white; the other paints onto a bitmap that an image already owns.
 * Each drawing method takes pixel coordinates and converts them to the graphics object's units
 * with the ToGraphicUnits extensions before calling the library. DrawString converts the laid-out
 * height back to pixels. Text formats come from the shared string rendering factory, and Save
 * writes the bitmap as PNG.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.Documents.Drawing;
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GrapeCityCanvas : ICanvas
    {
        public GrapeCity.Documents.Imaging.GcBitmap Bitmap { get; }

        private GrapeCity.Documents.Imaging.GcBitmapGraphics Graphics { get; }

        private readonly GrapeCityStringRenderingFactory Factory;

        /// <summary>
        /// True when the caller supplied the bitmap through the second constructor. Dispose then
        /// leaves the bitmap alive and releases only the graphics object.
        /// </summary>
        private bool ExternalBitmap;

        public GrapeCityCanvas(
            int pxWidth,
            int pxHeight,
            int dpi,
            GrapeCityStringRenderingFactory factory,
            bool antiAliasing
        )
        {
            GrapeCityLicenseManager.Setup();

            // Accepted resolutions run from 96 to 1200 inclusive. A value of 72 or 2400, for
            // example, throws ArgumentOutOfRangeException before any bitmap is allocated.
            if (dpi > 1200 || dpi < 96)
                throw new ArgumentOutOfRangeException(nameof(dpi));

            this.Bitmap = new GrapeCity.Documents.Imaging.GcBitmap(
                pxWidth,
                pxHeight,
                true,
                dpi,
                dpi,
                hasAlpha: false
            );

            // The renderer must exist before its Multithreaded and Aliased settings can be set.
            // Aliased is the inverse of antiAliasing, so passing true draws with smoothing.
            this.Bitmap.EnsureRendererCreated();
            this.Bitmap.Renderer.Multithreaded = true;
            this.Bitmap.Renderer.Aliased = !antiAliasing;

            this.ExternalBitmap = false;

            // The graphics start with a white background, the same colour Clear paints later.
            Graphics = this.Bitmap.CreateGraphics(System.Drawing.Color.White);
            this.Factory = factory;
        }

        public GrapeCityCanvas(
            GrapeCity.Documents.Imaging.GcBitmap bitmap,
            GrapeCityStringRenderingFactory factory
        )
        {
            this.Bitmap = bitmap;
            this.ExternalBitmap = true;

            Graphics = this.Bitmap.CreateGraphics();
            this.Factory = factory;
        }

        public void Dispose()
        {
            this.Graphics.Dispose();

            if (!ExternalBitmap)
                this.Bitmap.Dispose();
        }

        public void Clear()
        {
            // Clear fills the whole pixel area, converted to graphic units, with white. It does
            // not recreate the graphics, so the existing Graphics object stays in use.
            this.Graphics.FillRectangle(new System.Drawing.RectangleF(
                    0, 0, this.Bitmap.PixelWidth, this.Bitmap.PixelHeight
                ).ToGraphicUnits(this.Bitmap), System.Drawing.Color.White
            );
        }

        public void Save(Stream outputStream)
        {
            this.Bitmap.SaveAsPng(outputStream);
        }

        public void DrawImage(ICanvasImage image, int x, int y, int width, int height)
        {
            this.Graphics.DrawImage((image as GrapeCityCanvasImage)?.Bitmap,
                new RectangleF(x, y, width, height).ToGraphicUnits(this.Bitmap));
        }

        public void DrawLine(Color color, int x, int y, int endX, int endY, DashMode dashMode, int lineWidth, double[] dashPattern = null)
        {
            // The pen width is the pixel line width converted to graphic units and scaled by 0.2.
            // For example, a lineWidth of 5 on a bitmap with one pixel per unit gives a 1-unit
            // pen.
            var pen = new GrapeCity.Documents.Drawing.Pen(color)
            {
                DashStyle = dashMode.ToDashStyle(),
                DashOffset = -3f, // Avoid dashStyle other than Solid to start in the middle of a dash
                LineCap = GrapeCity.Documents.Drawing.PenLineCap.Round,
                Width = lineWidth.ToGraphicUnits(this.Bitmap) * 0.2f,
            };


            // A custom pattern replaces the default dash only for DashMode.Dashed and only when
            // one is supplied. Each entry is converted like a pixel length, and a pattern passed
            // with Dotted is ignored.
            if (dashMode == DashMode.Dashed && dashPattern != null)
                pen.DashPattern = dashPattern
                    .Select(pattern => pattern.ToGraphicUnits(this.Graphics.Bitmap))
                    .ToArray();

            // The line runs from (x, y) to the absolute end point (endX, endY).
            this.Graphics.DrawLine(
                new PointF(x, y).ToGraphicUnits(this.Bitmap),
                new PointF(endX, endY).ToGraphicUnits(this.Bitmap),
                pen);
        }

        public void DrawRectangle(Color color, int x, int y, int width, int height, int lineWidth)
        {
            // The border uses a 0.1 scale, half the factor DrawLine uses, so for the same
            // lineWidth a rectangle edge is half as thick as a line.
            this.Graphics.DrawRectangle(new RectangleF(x, y, width, height).ToGraphicUnits(this.Bitmap),
                color,
                lineWidth.ToGraphicUnits(this.Bitmap) * 0.1f
            );
        }

        public void FillRectangle(Color color, int x, int y, int width, int height)
        {
            this.Graphics.FillRectangle(new RectangleF(x, y, width, height).ToGraphicUnits(this.Bitmap),
                color
            );
        }

        // Method renders text and returns height of bounding box
        public double DrawString(
            string text,
            int x, int y,
            double size,
            Color color,
            double maxWidth,
            HorizontalTextAlign horizontalTextAlign = HorizontalTextAlign.Left,
            bool bold = false
        )
        {
            var textLayout = this.Graphics.CreateTextLayout();
            // maxWidth arrives in pixels and is converted to the same units as the layout, so
            // wrapping happens at the pixel width the caller gave.
            textLayout.MaxWidth = maxWidth.ToGraphicUnits(this.Bitmap);
            textLayout.TextAlignment = horizontalTextAlign.ToTextAlignment();

            // Text with no space has no word boundary to break on. Character wrapping lets one
            // long unbroken token still fit within MaxWidth.
            if (!text.Contains(' '))
                textLayout.WrapMode = GrapeCity.Documents.Text.WrapMode.CharWrap;

            // The factory is asked for a format by size in graphic units, colour and style. If the
            // result is not a GrapeCity rendering, the null-conditional passes a null format to
            // Append.
            var stringRendering = this.Factory.GetStringRendering(
                new GrapeCityStringRenderingInfo(
                    size.ToGraphicUnits(this.Bitmap),
                    color
                ),
                bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular
            ) as GrapeCityStringRendering;

            textLayout.Append(text, stringRendering?.TextFormat);
            textLayout.PerformLayout(true);

            this.Graphics.DrawTextLayout(textLayout, new PointF(x, y).ToGraphicUnits(this.Bitmap));

            // ContentHeight is in graphic units. Converting it back gives the pixel height of the
            // laid-out text, wrapped lines included.
            return textLayout.ContentHeight.ToPixels(this.Bitmap);
        }

        public ICanvasImage ImageFromPixels(byte[] pixels, int width, int height, int dpiX, int dpiY)
        {
            // The pixel array is pinned so the bitmap can read it through a raw address. The
            // handle goes to the returned image, whose Dispose frees it, so the array stays pinned
            // until then.
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);

            var gcBitmap = new GrapeCity.Documents.Imaging.GcBitmap(
                handle.AddrOfPinnedObject(),
                width,
                height,
                false, false,
                dpiX, dpiY
            );

            return new GrapeCityCanvasImage(gcBitmap, handle, this.Factory);
        }

        public ICanvasImage ImageFromBytes(byte[] bytes)
        {
            // Encoded image bytes are decoded into a new GcBitmap that the returned image owns.
            // This image holds no pinned handle.
            return new GrapeCityCanvasImage(GrapeCity.Documents.Drawing.Image.FromBytes(bytes).ToGcBitmap(), this.Factory);
        }
    }
}
