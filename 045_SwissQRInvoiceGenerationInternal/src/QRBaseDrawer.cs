/*
 * Wraps a canvas and converts layout values given in millimetres, and font sizes given in points,
 * into integer pixels at the chosen DPI, so callers can lay out a bill in physical units. The
 * constructor derives the dash style and anti-aliasing from the rendering mode and builds the only
 * supported canvas kind. The drawing methods then paint titles, field lines, corner-marked input
 * boxes, dashed separators, scissors and the QR code. The text-drawing methods return the height
 * they used in millimetres, so callers can stack content downward. Save writes the result, and
 * Dispose releases the canvas.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using System;
	using System.Drawing;
	using System.IO;
	using GrapeCity.Documents.Imaging;
	using SwissQRInvoice.Model;

	internal sealed class QRBaseDrawer : IDisposable
	{
		/// <summary>
		/// Title font size in points; DrawString turns it into pixels through PtToPxF.
		/// </summary>
		const double TitleSize = 11;
		/// <summary>
		/// Also sets the default manual-input box height (40% of its width) and the gap under its
		/// title (40% of the title height).
		/// </summary>
		const double ManualInputFieldHeightPercentage = 0.4;

		/// <summary>
		/// Each embedded image is read once, on first use, and then shared by every instance;
		/// Lazy's default mode makes that first read thread-safe.
		/// </summary>
		private static readonly Lazy<byte[]> OverlayImageBytes = new Lazy<byte[]>(GetOverlayImageBytes);
		private static readonly Lazy<byte[]> ScissorsHorizontalImageBytes = new Lazy<byte[]>(() => GetScissorsImageBytes(Orientation.Horizontal));
		private static readonly Lazy<byte[]> ScissorsVerticalImageBytes = new Lazy<byte[]>(() => GetScissorsImageBytes(Orientation.Vertical));

		private readonly ICanvas canvas;

		public QRBaseDrawer(CanvasType canvasType, double mmWidth, double mmHeight, int dpi, StringRenderingFactory stringRenderingFactory, QRBillRenderingMode mode)
		{
			// Accepts 96 to 1200 dpi inclusive; anything outside throws before any canvas is
			// created.
			if (dpi < 96 || dpi > 1200)
			{
				throw new ArgumentOutOfRangeException("dpi");
			}

			this.Dpi = dpi;
			// Display mode gets long dashes and smoothing; every other mode gets short dashes and
			// no anti-aliasing.
			this.DashMode = mode == QRBillRenderingMode.Display ? DashMode.Long : DashMode.Short;
			this.AntiAliasing = mode == QRBillRenderingMode.Display;

			// For example, a 210 mm width at 300 dpi gives 210 × 300 / 25.4 = 2480.3, truncated to
			// 2480 px.
			var px16Width = Px(mmWidth);
			var px16Height = Px(mmHeight);

			if (canvasType == CanvasType.GrapeCity)
			{
				// The GrapeCity canvas only works with the GrapeCity factory; a null factory or
				// one of another type both throw here.
				var grapeCityStringRenderingFactory = stringRenderingFactory as GrapeCityStringRenderingFactory;
				if (grapeCityStringRenderingFactory == null)
				{
					throw new ArgumentNullException("stringRenderingFactory");
				}

				this.canvas = new GrapeCityCanvas(px16Width, px16Height, dpi, grapeCityStringRenderingFactory, this.AntiAliasing);
			}
			else
			{
				throw new NotSupportedException($"Canvas type {canvasType} is not supported");
			}
		}

		public double Dpi { get; }

		public DashMode DashMode { get; }

		public bool AntiAliasing { get; set; }

		public void Dispose()
		{
			this.canvas.Dispose();
		}

		public void Clear()
		{
			this.canvas.Clear();
		}

		public void Save(Stream outputStream)
		{
			this.canvas.Save(outputStream);
		}

		public double DrawTitle(string text, double x, double y, double width)
		{
			return this.DrawString(text, x, y, TitleSize, Color.Black, width, HorizontalTextAlign.Left, true);
		}

		public void DrawQrCode(SwissQRInvoicePayload invoice, double x, double y, double size)
		{
			var overlayImageBytes = OverlayImageBytes.Value;
			var px16Size = Px(size);
			// The overlay is 1/6.6 of the code on each side: 46 mm at 300 dpi gives a 543 px code
			// and an 82 px overlay.
			var px16OverlaySize = new Size((int)(px16Size / 6.6), (int)(px16Size / 6.6));

			using (var qrCode = QRGenerator.GenerateQR(this.canvas, px16Size, invoice.ToString(), overlayImageBytes, px16OverlaySize, (float)this.Dpi))
			{
				this.canvas.DrawImage(qrCode, this.Px(x), this.Px(y), this.Px(size), this.Px(size));
			}
		}

		public void DrawScissors(double x, double y, Orientation orientation)
		{
			var px16ScissorsThickness = Px(8.8);
			var px16ScissorsLength = Px(5.24);
			(byte[] bytes, int dx, int dy, double ox, double oy) config;
			// Horizontal scissors are 8.8 mm wide and 5.24 mm tall, centred vertically on y.
			// Vertical scissors swap the two sizes and are centred horizontally on x.
			switch (orientation)
			{
				case Orientation.Horizontal:
					config = (
						ScissorsHorizontalImageBytes.Value,
						px16ScissorsThickness,
						px16ScissorsLength,
						0,
						0.5
					);
					break;
				case Orientation.Vertical:
					config = (
						ScissorsVerticalImageBytes.Value,
						px16ScissorsLength,
						px16ScissorsThickness,
						0.5,
						0
					);
					break;
				default:
					throw new InvalidOperationException();
			}

			using (var scissorsImage = this.canvas.ImageFromBytes(config.bytes))
			using (var resizedScissorsImage = scissorsImage.Resize(config.dx, config.dy, this.canvas))
			{
				// Shifts back by half the image along the centred axis: at 300 dpi, dy = 61 px, so
				// a horizontal image starts 30.5 px above y, truncated.
				var px16BaseScissorsX = (int)(this.Px(x) - (config.ox * config.dx));
				var px16BaseScissorsY = (int)(this.Px(y) - (config.oy * config.dy));

				var px16BaseScissorsWidth = config.dx;
				var px16BaseScissorsHeight = config.dy;

				this.canvas.DrawImage(resizedScissorsImage, px16BaseScissorsX, px16BaseScissorsY, px16BaseScissorsWidth, px16BaseScissorsHeight);
			}
		}

		public void DrawDashedLine(Color color, double x, double y, double dx, double dy, double lineWidth = 0.75)
		{
			// Line width and the 2 mm on, 1 mm off dash pattern are both converted from
			// millimetres; the default 0.75 mm at 300 dpi is 8 px.
			this.canvas.DrawLine(color, this.Px(x), this.Px(y), this.Px(x + dx), this.Px(y + dy), this.DashMode, this.Px(lineWidth), new double[] { this.Px(2), this.Px(1) });
		}


		public void DrawRectangle(Color color, double x, double y, double width, double height, int lineWidth = 1)
		{
			// Width and height shrink by one pixel, so the outline ends on the last pixel of the
			// area instead of one past it.
			this.canvas.DrawRectangle(color, this.Px(x), this.Px(y), this.Px(width) - 1, this.Px(height) - 1, this.Px(lineWidth));
		}

		public void FillRectangle(Color color, double x, double y, double width, double height)
		{
			this.canvas.FillRectangle(color, this.Px(x), this.Px(y), this.Px(width), this.Px(height));
		}

		public double DrawField(
			string name,
			double x, double y,
			double width, double height,
			double titleSize,
			HorizontalTextAlign hTextAlign = HorizontalTextAlign.Left,
			params string[] lines)
		{
			// Render title within given space
			var usedHeight = this.DrawString(name, x, y, titleSize, Color.Black, width, hTextAlign, true);

			// Render field text lines
			for (var i = 0; i < lines.Length; i++)
			{
				// Each line is offered the height still left below the content drawn so far; a
				// line that doesn't fit adds 0 and leaves the running total unchanged.
				usedHeight += this.DrawFieldLine(lines[i], i, x, y + usedHeight, width, height - usedHeight, titleSize, !string.IsNullOrWhiteSpace(name));
			}
			return usedHeight;
		}

		public double DrawString(string text, double x, double y, double size, Color color, double maxWidth, HorizontalTextAlign hTextAlign, bool bold = false)
		{
			// The canvas returns the pixel height it used, which is converted back to millimetres
			// for the caller.
			return this.MmFromPx(this.canvas.DrawString(text, this.Px(x), this.Px(y), this.PtToPxF(size), color, this.MmToPx(maxWidth), hTextAlign, bold));
		}

		public double DrawManualInputField(string name, double x, double y, double width, double titleSize, double height = -1, double pt = 1.0)
		{
			// Only the four corners are drawn, each as two 3 mm strokes, with no full outline.
			var px16CornerLineLength = this.Px(3);
			var px16CornerLineWidth = this.Px(3);
			var px16Width = this.Px(width);
			// A height of -1 selects 40% of the width: 52 mm at 300 dpi is 614 px wide, giving a
			// 245 px tall box.
			var px16Height = height != -1 ? this.Px(height) : (int)(ManualInputFieldHeightPercentage * px16Width);

			// Render title within given space
			var titleUsedHeight = string.IsNullOrWhiteSpace(name) ? 0 : this.DrawString(name, x, y, titleSize, Color.Black, width, HorizontalTextAlign.Left, true);

			// Render receipt line
			var px16BaseX = this.Px(x);
			// The box starts below the title plus a gap of 40% of the title's height; an empty
			// name gives no title and no gap.
			var passpartout = titleUsedHeight * ManualInputFieldHeightPercentage;
			var px16BaseY = this.Px(y + titleUsedHeight + passpartout);

			// upper left
			this.DrawManualInputFieldLine(px16BaseX, px16BaseY, px16BaseX + px16CornerLineLength, px16BaseY, pt);
			this.DrawManualInputFieldLine(px16BaseX, px16BaseY, px16BaseX, px16BaseY + px16CornerLineWidth, pt);

			// lower left
			this.DrawManualInputFieldLine(px16BaseX, px16BaseY + px16Height, px16BaseX + px16CornerLineLength, px16BaseY + px16Height, pt);
			this.DrawManualInputFieldLine(px16BaseX, px16BaseY + px16Height, px16BaseX, px16BaseY + px16Height - px16CornerLineWidth, pt);

			// upper right
			this.DrawManualInputFieldLine(px16BaseX + px16Width, px16BaseY, px16BaseX + px16Width - px16CornerLineLength, px16BaseY, pt);
			this.DrawManualInputFieldLine(px16BaseX + px16Width, px16BaseY, px16BaseX + px16Width, px16BaseY + px16CornerLineWidth, pt);

			// lower right
			this.DrawManualInputFieldLine(px16BaseX + px16Width, px16BaseY + px16Height, px16BaseX + px16Width - px16CornerLineLength, px16BaseY + px16Height, pt);
			this.DrawManualInputFieldLine(px16BaseX + px16Width, px16BaseY + px16Height, px16BaseX + px16Width, px16BaseY + px16Height - px16CornerLineWidth, pt);

			// The returned height counts the title and the box but not the gap between them.
			return titleUsedHeight + this.MmFromPx(px16Height);
		}

		public double DrawInvoiceLine(string name, double x, double y, double width, double height, double titleWidth, string line, double titleSize, double lineSize)
		{
			var usedHeight = this.DrawString(name, x, y, titleSize, Color.Black, width, HorizontalTextAlign.Left, true);
			// The value starts below the title, indented by titleWidth, but is still limited to
			// the full width.
			usedHeight += this.DrawString(line, x + titleWidth, y + usedHeight, lineSize, Color.Black, width, HorizontalTextAlign.Left);
			return usedHeight;
		}

		public int ComputeEnlargedHeight(double fieldSize)
		{
			// Converts points to millimetres through pixels and truncates: 11 pt at 300 dpi is
			// 45.8 px, or 3.88 mm, giving 3.
			return this.SizeToHeight(TitleSizeWithBottomMargin(fieldSize));
		}

		private double DrawFieldLine(string value, int index, double fieldX, double fieldY, double fieldWidth, double fieldHeight, double titleSize, bool titleRendered = true)
		{
			// Check for space on the field vertically - first bottom
			var lineSize = titleSize + 2.0;
			// Field values are drawn 2 pt larger than the title size.
			double usedHeight;

			var px16BaseX = this.Px(fieldX);
			var px16BaseY = this.Px(fieldY);
			// Because px16BaseY equals Px(fieldY), this only checks that one line's height fits
			// within the field height: a 10 pt line at 300 dpi needs 41 px.
			if (px16BaseY + this.PtToPx(FieldLineSizeWithBottomMargin(lineSize)) <= this.Px(fieldY) + this.Px(fieldHeight))
			{
				// Render single line
				usedHeight = this.MmFromPx(this.canvas.DrawString(value, px16BaseX, px16BaseY, this.PtToPxF(lineSize), Color.Black, this.MmToPx(fieldWidth), HorizontalTextAlign.Left));
			}
			else
			{
				usedHeight = 0;
			}

			return usedHeight;
		}

		private void DrawManualInputFieldLine(int x, int y, int width, int height, double pt = 1.0)
		{
			// Draws a solid segment from (x, y) to the second pair of coordinates, with a
			// thickness of pt points.
			this.canvas.DrawLine(Color.Black, x, y, width, height, DashMode.Solid, this.PtToPx(pt), null);
		}

		/// <summary>
		/// Truncates rather than rounds, so any fraction of a pixel is dropped.
		/// </summary>
		private int Px(double mm)
		{
			return (int)this.MmToPx(mm);
		}

		private int PtToPx(double pt)
		{
			return (int)this.PtToPxF(pt);
		}

		private double MmToPx(double mm)
		{
			// 25.4 mm per inch; the point conversions below use 72 points per inch.
			return mm * this.Dpi / 25.4;
		}

		private double MmFromPx(double px)
		{
			return px * 25.4 / this.Dpi;
		}

		private double PtToPxF(double pt)
		{
			return pt * this.Dpi / 72.0;
		}

		private double PtFromPx(double px)
		{
			return px * 72.0 / this.Dpi;
		}

		private int HeightToSize(double mm)
		{
			return (int)this.PtFromPx(this.MmToPx(mm));
		}

		private int SizeToHeight(double pt)
		{
			return (int)this.MmFromPx(this.PtToPxF(pt));
		}

		private static byte[] GetOverlayImageBytes()
		{
			return Resources.GetBinary("qr-swiss-mark.png");
		}

		private static byte[] GetScissorsImageBytes(Orientation orientation)
		{
			switch (orientation)
			{
				case Orientation.Horizontal:
					return Resources.GetBinary("scissors-h.png");
				case Orientation.Vertical:
					return Resources.GetBinary("scissors-v.png");
				default:
					throw new NotSupportedException();
			}
		}

		private static double TitleSizeWithBottomMargin(double size)
		{
			// Returns the size unchanged, so no margin is added; the same holds for
			// FieldLineSizeWithBottomMargin.
			return size * 1;
		}

		private static double FieldLineSizeWithBottomMargin(double size)
		{
			return size * 1;
		}
	}
}
