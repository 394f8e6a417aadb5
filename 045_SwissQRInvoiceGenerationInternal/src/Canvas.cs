/*
 * Declares the drawing abstractions for rendering: enums for canvas kind, dash style, text
 * alignment and orientation, and interfaces for canvases, images, fonts and text rendering. A
 * canvas draws images, lines, rectangles and text, and saves to a stream. An image can be clipped,
 * resized, given its own canvas through CreateCanvas, and saved. Every interface extends
 * IDisposable, so whoever creates one must dispose it.
 */
using System;
using System.Drawing;
using System.IO;

namespace SwissQRInvoice.Generation.Internal
{
    /// <summary>
    /// CanvasType has a single member.
    /// </summary>
    public enum CanvasType
    {
        GrapeCity,
    }

    public enum DashMode
    {
        Solid,
        Dotted,
        Dashed,
        Long,
        Short,
    }

    public enum HorizontalTextAlign
    {
        Left,
        Right,
        Center,
        Justified,
        Distributed,
    }

    public enum Orientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Drawing surface in pixels.
    /// </summary>
    public interface ICanvas : IDisposable
    {
        void Clear();

        void Save(Stream outputStream);

        /// <summary>
        /// An image is drawn scaled to the given width and height at (x, y).
        /// </summary>
        void DrawImage(ICanvasImage image, int x, int y, int width, int height);

        void DrawLine(Color color, int x, int y, int endX, int endY, DashMode dashMode, int lineWidth, double[] dashPattern = null);

        void DrawRectangle(Color color, int x, int y, int width, int height, int lineWidth);

        void FillRectangle(Color color, int x, int y, int width, int height);

        /// <summary>
        /// Returns the height of the drawn text in pixels.
        /// </summary>
        double DrawString(string text, int x, int y, double size, Color color, double maxWidth, HorizontalTextAlign horizontalTextAlign = HorizontalTextAlign.Left, bool bold = false);

        /// <summary>
        /// The raw pixel buffer comes with its own size and resolution, while ImageFromBytes takes
        /// only bytes.
        /// </summary>
        ICanvasImage ImageFromPixels(byte[] pixels, int width, int height, int dpiX, int dpiY);

        ICanvasImage ImageFromBytes(byte[] bytes);
    }

    public interface ICanvasImage : IDisposable
    {
        int Width { get; }

        int Height { get; }

        /// <summary>
        /// Clip, Resize and CreateCanvas all return new disposable objects, which the caller must
        /// dispose as well.
        /// </summary>
        ICanvasImage Clip(int x, int y, int width, int height);

        ICanvasImage Resize(int width, int height);

        ICanvasImage Resize(int width, int height, ICanvas baseCanvas);

        ICanvasImage Resize(int width, int height, ICanvasImage baseImage);

        ICanvas CreateCanvas();

        void Save(Stream outputStream);
    }

    internal interface IFont : IDisposable
    {
        bool Match(string name);
    }

    internal interface IFontRecord : IDisposable
    {
        FontStyle Style { get; }

        IFont Font { get; }

        /// <summary>
        /// A font record matches on both name and style, while IFont.Match takes only a name.
        /// </summary>
        bool Match(string name, FontStyle style);
    }

    internal interface IStringRendering : IDisposable
    {
        FontStyle Style { get; }
    }
}
