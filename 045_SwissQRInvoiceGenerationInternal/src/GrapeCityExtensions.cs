/*
 * Converts the project's drawing enums to GcImaging types, and converts pixel values to the
 * graphic units a GcBitmap's graphics expect. Each unit conversion divides by the bitmap's pixels
 * per graphic unit: PixelWidth over Width, or PixelHeight over Height for y values. ToPixels
 * multiplies by the same horizontal ratio, so it undoes ToGraphicUnits on the same bitmap.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using System.Drawing;
using System.Drawing.Text;

namespace SwissQRInvoice.Generation.Internal
{
    internal static class GrapeCityExtensions
    {
        public static GrapeCity.Documents.Drawing.SolidBrush ToBrush(this System.Drawing.Color color)
        {
            return new GrapeCity.Documents.Drawing.SolidBrush(color);
        }

        /// <summary>
        /// Unknown DashMode values share the default label with Solid and so map to a solid line.
        /// </summary>
        public static DashStyle ToDashStyle(this DashMode mode)
        {
            switch (mode)
            {
                case DashMode.Solid:
                default:
                    return DashStyle.Solid;

                case DashMode.Dotted:
                    return DashStyle.Dot;

                case DashMode.Dashed:
                    return DashStyle.Dash;
            }
        }

        /// <summary>
        /// Left and any unlisted value map to Leading.
        /// </summary>
        public static TextAlignment ToTextAlignment(this HorizontalTextAlign align)
        {
            switch (align)
            {
                case HorizontalTextAlign.Left:
                default:
                    return TextAlignment.Leading;

                case HorizontalTextAlign.Right:
                    return TextAlignment.Trailing;

                case HorizontalTextAlign.Center:
                    return TextAlignment.Center;

                case HorizontalTextAlign.Justified:
                    return TextAlignment.Justified;

                case HorizontalTextAlign.Distributed:
                    return TextAlignment.Distributed;
            }
        }

        public static RectangleF ToGraphicUnits(this RectangleF rect, GrapeCity.Documents.Imaging.GcBitmap baseBitmap)
        {
            // If a bitmap has twice as many pixels across as graphic units, w is 2. A pixel
            // rectangle at x 100 with width 40 then becomes x 50 with width 20.
            var w = baseBitmap.PixelWidth / baseBitmap.Width;
            var h = baseBitmap.PixelHeight / baseBitmap.Height;

            return new RectangleF(
                rect.X / w,
                rect.Y / h,
                rect.Width / w,
                rect.Height / h
            );
        }

        public static PointF ToGraphicUnits(this PointF point, GrapeCity.Documents.Imaging.GcBitmap baseBitmap)
        {
            var w = baseBitmap.PixelWidth / baseBitmap.Width;
            var h = baseBitmap.PixelHeight / baseBitmap.Height;

            return new PointF(
                point.X / w,
                point.Y / h
            );
        }

        public static System.Drawing.Size ScaleOnBaseDpi(
            this System.Drawing.Size point,
            GrapeCity.Documents.Imaging.GcBitmap baseBitmap,
            GrapeCity.Documents.Imaging.GcBitmap sourceBitmap)
        {
            // Sizes are divided by the ratio of base DPI to source DPI, so a source at half the
            // base DPI gets half the pixel count. The int cast truncates toward zero, so 101
            // divided by 2 gives 50.
            var dpiX = baseBitmap.DpiX / sourceBitmap.DpiX;
            var dpiY = baseBitmap.DpiY / sourceBitmap.DpiY;

            return new System.Drawing.Size(
                (int)(point.Width / dpiX),
                (int)(point.Height / dpiY)
            );
        }

        /// <summary>
        /// Scalar conversions use only the horizontal ratio, so line widths, dash lengths and font
        /// sizes follow the x axis.
        /// </summary>
        public static float ToGraphicUnits(this int value, GrapeCity.Documents.Imaging.GcBitmap baseBitmap)
        {
            var w = baseBitmap.PixelWidth / baseBitmap.Width;

            return (value * 1.0f) / w;
        }

        public static float ToGraphicUnits(this double value, GrapeCity.Documents.Imaging.GcBitmap baseBitmap)
        {
            var w = baseBitmap.PixelWidth / baseBitmap.Width;

            return (float)((value * 1.0) / w);
        }

        public static double ToPixels(this float value, GrapeCity.Documents.Imaging.GcBitmap baseBitmap)
        {
            var w = baseBitmap.PixelWidth / baseBitmap.Width;

            return ((value * 1.0f)) * w;
        }
    }
}
