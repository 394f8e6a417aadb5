namespace SwissQRInvoice.Generation.Internal.Drawers
{
	using System;
	using System.Globalization;
	using System.Linq;
	using SwissQRInvoice.Model;

	/// <summary>
	/// The payment part: title, QR code and amount in a 46 mm column on the left, account, reference,
	/// additional information and debtor on the right, further information along the bottom.
	/// </summary>
	internal class PaymentSectionDrawer : SerialDrawer<PaymentSectionDrawer>
	{
		private const int Margin = 5;
		private const int QRCodeSize = 46;
		private const int LeftColumnWidth = 51;

		private readonly int leftX;

		public PaymentSectionDrawer(QRBaseDrawer drawer, Messages messages, int x, int y, int width, int height)
			: base(drawer, messages, x + Margin + LeftColumnWidth, y + Margin, width - (2 * Margin) - LeftColumnWidth, height - (2 * Margin))
		{
			this.leftX = x + Margin;
		}

		public void Draw(SwissQRInvoicePayload invoice)
		{
			if (invoice == null)
			{
				throw new ArgumentNullException("invoice");
			}

			this.drawer.DrawTitle(this.messages.PaymentTitle, this.leftX, this.y, QRCodeSize);
			this.drawer.DrawQrCode(invoice, this.leftX, this.y + 12, QRCodeSize);
			this.DrawAmount(invoice, this.leftX, this.y + 63, 17, 40, 15);

			// An amount of zero is a notification, which must not be paid.
			var notice = decimal.TryParse(invoice.Amount.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount == 0
				? new[] { this.messages.DontUseForPayment }
				: Array.Empty<string>();

			this.DrawOptionalField(this.messages.Creditor, invoice.Account.FormatAsIban().Concat(invoice.Creditor.Format()).ToArray())
				.DrawOptionalField(this.messages.Reference, invoice.Reference.FormatAsReference(invoice.ReferenceType))
				.DrawOptionalField(this.messages.AdditionalInformation, notice.Concat(invoice.UnstructuredMessage.FormatAsLongText()).Concat(invoice.BillInformation.FormatAsLongText()).ToArray())
				.DrawDebtor(invoice.UltimateDebtor, 65, 25);

			new AdditionalInfoDrawer(this.drawer, this.messages, this.leftX, this.y + 85, this.width + LeftColumnWidth, 10).Draw(invoice);
		}

		protected override int SingleLineFieldHeight
		{
			get { return 4; }
		}

		protected override double FieldTitleSize
		{
			get { return 8; }
		}

		protected override double LineTitleSize
		{
			get { return 18; }
		}
	}
}
