/*
 * Wraps a GcBitmap as a canvas image that can be clipped, resized, saved as PNG or drawn on
 * through a canvas that shares its bitmap. Clip and Resize return new images around new bitmaps
 * and pass on the same string rendering factory. A resized image remembers the requested size,
 * which Width and Height report instead of the bitmap's pixel size. An image built from pinned
 * pixels holds the pin handle and frees it on Dispose, after disposing the bitmap.
 */
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.Documents.Drawing;
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    using Image = GrapeCity.Documents.Imaging.GcBitmap;

    internal sealed class GrapeCityCanvasImage : ICanvasImage
    {
        public Image Bitmap { get; }
        /// <summary>
        /// This is null for images not backed by a caller's pixel array, so Dispose has nothing to
        /// unpin.
        /// </summary>
        private GCHandle? PixelsHandle { get => this.pixelsHandle; }
        /// <summary>
        /// Only Resize sets these. When set, they override the bitmap's pixel size in Width and
        /// Height, even if the DPI-scaled bitmap has a different size.
        /// </summary>
        private int? ResizedWidth { get; }
        private int? ResizedHeight { get; }

        private readonly GCHandle? pixelsHandle;

        public GrapeCityCanvasImage(Image bitmap, GrapeCityStringRenderingFactory factory, int? resizedWidth = null, int? resizedHeight = null)
        {
            this.Bitmap = bitmap;
            this.pixelsHandle = null;
            this.Factory = factory;
            this.ResizedWidth = resizedWidth;
            this.ResizedHeight = resizedHeight;
        }

        public GrapeCityCanvasImage(Image bitmap, GCHandle pixelsHandle, GrapeCityStringRenderingFactory factory)
        {
            this.pixelsHandle = pixelsHandle;
            this.Bitmap = bitmap;
            this.Factory = factory;
        }

        public ICanvasImage Clip(int x, int y, int width, int height)
            => new GrapeCityCanvasImage(this.Bitmap.Clip(
                new System.Drawing.Rectangle(x, y, width, height)
            ), this.Factory);

        public ICanvasImage Resize(int width, int height)
        {
            // Downscale is chosen when either target dimension is smaller than the current pixels.
            // Otherwise nearest neighbour keeps hard pixel edges when enlarging. For example,
            // going from 400x400 to 200x800 still downscales, because the width shrinks.
            var interpolationMode = width < this.Bitmap.PixelWidth || height < this.Bitmap.PixelHeight
                    ? GrapeCity.Documents.Imaging.InterpolationMode.Downscale
                    : GrapeCity.Documents.Imaging.InterpolationMode.NearestNeighbor;

            var resized = this.Bitmap.Resize(width, height, interpolationMode);

            return new GrapeCityCanvasImage(resized, this.Factory, width, height);
        }

        public ICanvasImage Resize(int width, int height, ICanvas baseCanvas)
        {
            // The requested size is divided by the ratio of the canvas DPI to this image's DPI.
            // With a 600 DPI canvas and a 300 DPI image the ratio is 2, so 200x100 becomes a
            // 100x50 bitmap, while Width and Height still report 200x100.
            var size = new System.Drawing.Size(width, height).ScaleOnBaseDpi(
                (baseCanvas as GrapeCityCanvas).Bitmap, this.Bitmap
            );

            // The interpolation choice compares the requested size, not the DPI-scaled size, with
            // the current pixels.
            var interpolationMode = width < this.Bitmap.PixelWidth || height < this.Bitmap.PixelHeight
                    ? GrapeCity.Documents.Imaging.InterpolationMode.Downscale
                    : GrapeCity.Documents.Imaging.InterpolationMode.NearestNeighbor;

            var resized = this.Bitmap.Resize(size.Width, size.Height, interpolationMode);

            return new GrapeCityCanvasImage(resized, this.Factory, width, height);
        }

        public ICanvasImage Resize(int width, int height, ICanvasImage baseImage)
        {
            // This uses the same DPI scaling as the canvas overload, but relative to another
            // image's bitmap.
            var size = new System.Drawing.Size(width, height).ScaleOnBaseDpi(
                (baseImage as GrapeCityCanvasImage).Bitmap, this.Bitmap
            );

            var interpolationMode = width < this.Bitmap.PixelWidth || height < this.Bitmap.PixelHeight
                    ? GrapeCity.Documents.Imaging.InterpolationMode.Downscale
                    : GrapeCity.Documents.Imaging.InterpolationMode.NearestNeighbor;

            var resized = this.Bitmap.Resize(size.Width, size.Height, interpolationMode);

            return new GrapeCityCanvasImage(resized, this.Factory, width, height);
        }

        /// <summary>
        /// The returned canvas draws directly into this image's bitmap and, being marked external,
        /// does not dispose it. This image must outlive that canvas.
        /// </summary>
        public ICanvas CreateCanvas()
            => new GrapeCityCanvas(this.Bitmap, this.Factory);

        public void Save(Stream outputStream)
        {
            this.Bitmap.SaveAsPng(outputStream);
        }

        public int Width
        {
            get
            {
                if (!this.ResizedWidth.HasValue)
                    return this.Bitmap.PixelWidth;

                return this.ResizedWidth.Value;
            }
        }

        public int Height
        {
            get
            {
                if (!this.ResizedHeight.HasValue)
                    return this.Bitmap.PixelHeight;

                return this.ResizedHeight.Value;
            }
        }

        public void Dispose()
        {
            // The bitmap is disposed before the pin is released, because a bitmap from
            // ImageFromPixels was created over the pinned array's address.
            this.Bitmap.Dispose();

            this.PixelsHandle?.Free();
        }

        private GrapeCityStringRenderingFactory Factory { get; }
    }
}
