namespace SwissQRInvoice.Generation.Internal.Drawers
{
	using System.Drawing;
	using System.Globalization;
	using SwissQRInvoice.Model;

	/// <summary>
	/// Draws fields one below the other inside its area (millimetres); each step moves currentY down
	/// and returns the drawer, so steps chain.
	/// </summary>
	internal abstract class SerialDrawer<T> where T : SerialDrawer<T>
	{
		private const double FieldSpacing = 2;

		protected readonly QRBaseDrawer drawer;
		protected readonly Messages messages;
		protected readonly int x;
		protected readonly int y;
		protected readonly int width;
		protected readonly int height;
		protected double currentY;

		protected SerialDrawer(QRBaseDrawer drawer, Messages messages, int x, int y, int width, int height)
		{
			this.drawer = drawer;
			this.messages = messages;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.currentY = y;
		}

		/// <summary>
		/// Millimetres that one optional line takes.
		/// </summary>
		protected abstract int SingleLineFieldHeight { get; }

		/// <summary>
		/// Point size of the field titles; the values are 2 points larger.
		/// </summary>
		protected abstract double FieldTitleSize { get; }

		/// <summary>
		/// Millimetres from a line's title to its value.
		/// </summary>
		protected abstract double LineTitleSize { get; }

		/// <summary>
		/// Title and value on one line; nothing is drawn for an empty value.
		/// </summary>
		protected T DrawOptionalLine(string name, int lineHeight, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				this.drawer.DrawString(name, this.x, this.currentY, this.FieldTitleSize, Color.Black, this.LineTitleSize, HorizontalTextAlign.Left, true);
				this.drawer.DrawString(value, this.x + this.LineTitleSize, this.currentY, this.FieldTitleSize, Color.Black, this.width - this.LineTitleSize, HorizontalTextAlign.Left);
				this.currentY += lineHeight;
			}

			return (T)this;
		}

		/// <summary>
		/// Title with its lines below; nothing is drawn when there are no lines.
		/// </summary>
		protected T DrawOptionalField(string name, params string[] lines)
		{
			if (lines.Length != 0)
			{
				this.currentY += this.drawer.DrawField(name, this.x, this.currentY, this.width, this.y + this.height - this.currentY, this.FieldTitleSize, HorizontalTextAlign.Left, lines) + FieldSpacing;
			}

			return (T)this;
		}

		/// <summary>
		/// The debtor's address, or an empty box of the given size to fill in by hand.
		/// </summary>
		protected T DrawDebtor(SwissQRInvoiceAddressFields debtor, double boxWidth, double boxHeight)
		{
			var lines = debtor.Format();
			if (lines.Length != 0)
			{
				return this.DrawOptionalField(this.messages.UltimateDebtor, lines);
			}

			this.currentY += this.drawer.DrawManualInputField(this.messages.UltimateDebtorManual, this.x, this.currentY, boxWidth, this.FieldTitleSize, boxHeight) + FieldSpacing;
			return (T)this;
		}

		/// <summary>
		/// Currency and amount side by side; without an amount, an empty box to fill in by hand.
		/// </summary>
		protected void DrawAmount(SwissQRInvoicePayload invoice, double amountX, double amountY, double currencyWidth, double boxWidth, double boxHeight)
		{
			this.drawer.DrawField(this.messages.Currency, amountX, amountY, currencyWidth, boxHeight, this.FieldTitleSize, HorizontalTextAlign.Left, invoice.Currency.Value);
			if (invoice.Amount.IsEmpty())
			{
				this.drawer.DrawManualInputField(this.messages.Amount, amountX + currencyWidth, amountY, boxWidth, this.FieldTitleSize, boxHeight);
			}
			else
			{
				this.drawer.DrawField(this.messages.Amount, amountX + currencyWidth, amountY, boxWidth, boxHeight, this.FieldTitleSize, HorizontalTextAlign.Left, FormatAmount(invoice.Amount.Value));
			}
		}

		/// <summary>
		/// "1949.75" is written "1 949.75"; text that is no number stays as it is.
		/// </summary>
		protected static string FormatAmount(string amount)
		{
			if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out var value))
			{
				return amount;
			}

			var format = new NumberFormatInfo { NumberGroupSeparator = " ", NumberDecimalSeparator = "." };
			return value.ToString("#,##0.00", format);
		}
	}
}
