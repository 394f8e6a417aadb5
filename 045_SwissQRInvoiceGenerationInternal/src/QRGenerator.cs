/*
 * Encodes text as a UTF-8 QR code with medium error correction. It then crops the white border the
 * encoder leaves, stretches the result back to the requested pixel size and can centre an overlay
 * image on it. Text longer than 997 UTF-8 bytes is rejected before encoding. The caller owns and
 * must dispose the returned image.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Text;
	using GrapeCity.Documents.Imaging;
	using ZXing;
	using ZXing.Common;
	using ZXing.QrCode.Internal;

	public static class QRGenerator
	{
		public const int MaxTextLength = 997;

		public static ICanvasImage GenerateQR(ICanvas canvas, int size, string text, float dpi = 96)
		{
			return GenerateQR(canvas, size, text, null, null, dpi);
		}

		public static ICanvasImage GenerateQR(ICanvas canvas, int qrSize, string text, byte[] overlayImage, Size? overlaySize, float dpi = 96)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// The limit counts bytes, not characters: each two-byte character such as "ä" counts
			// twice.
			if (Encoding.UTF8.GetByteCount(text) > MaxTextLength)
			{
				throw new ArgumentException($"The invoice text cannot be longer than {MaxTextLength} bytes", "text");
			}

			var options = new EncodingOptions
			{
				Width = qrSize,
				Height = qrSize,
				Margin = 0,
				PureBarcode = false
			};
			options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.M);
			options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");

			var writer = new BarcodeWriterPixelData
			{
				Renderer = new ZXing.Rendering.PixelDataRenderer(),
				Options = options,
				Format = BarcodeFormat.QR_CODE
			};

			var pixelData = writer.Write(text);
			var pixels = pixelData.Pixels;
			// The white border is measured on the diagonal and clipped equally from all four
			// sides.
			var padding = FindFirstBlackPixelOnDiagonal(qrSize, pixels);

			// Clip whitespace around and stretch again to size
			using (var baseImage = canvas.ImageFromPixels(pixels, pixelData.Width, pixelData.Height, (int)dpi, (int)dpi))
			{
				using (var trimmedImage = baseImage.Clip(padding, padding, pixelData.Width - (2 * padding), pixelData.Height - (2 * padding)))
				{
					// qrImage is not disposed here, because it is the returned value.
					var qrImage = trimmedImage.Resize(qrSize, qrSize);
					if (overlayImage != null)
					{
						using (var overlayImage1 = canvas.ImageFromBytes(overlayImage))
						{
							// Without a size the overlay is used as loaded; a resized copy is
							// disposed in the finally block, while the original is disposed by its
							// using block.
							var resizedImage = overlaySize.HasValue ? overlayImage1.Resize(overlaySize.Value.Width, overlaySize.Value.Height, baseImage) : null;
							var actualOverlayImage = resizedImage ?? overlayImage1;
							try
							{
								// Centres the overlay: a 543 px code and an 82 px overlay give an
								// offset of 461 / 2 = 230.5, drawn at 230.
								var xOffset = qrImage.Width - actualOverlayImage.Width;
								var yOffset = qrImage.Height - actualOverlayImage.Height;
								var xOffsetHalf = xOffset / 2.0f;
								var yOffsetHalf = yOffset / 2.0f;
								qrImage.CreateCanvas().DrawImage(actualOverlayImage, (int)xOffsetHalf, (int)yOffsetHalf, actualOverlayImage.Width, actualOverlayImage.Height);
							}
							finally
							{
								resizedImage?.Dispose();
							}
						}
					}

					return qrImage;
				}
			}
		}

		private static int FindFirstBlackPixelOnDiagonal(int size, byte[] pixels)
		{
			var startPixelOffset = 0;
			// Pixels take 4 bytes each, with red first, so (i × size + i) × 4 is the red byte at
			// (i, i). The scan stops at size / 4, which is also the result when no black pixel is
			// found.
			for (; startPixelOffset < size / 4; startPixelOffset++)
			{
				var red = pixels[(startPixelOffset * size * 4) + (startPixelOffset * 4)];
				if (red == 0)
				{
					break;
				}
			}

			return startPixelOffset;
		}
	}
}
