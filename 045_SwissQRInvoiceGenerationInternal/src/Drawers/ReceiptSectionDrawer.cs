/*
 * Lays out the receipt part of a QR bill. Creditor, reference and debtor flow down from just below
 * the title, while the amount and acceptance point sit at fixed offsets from the top.
 */
namespace SwissQRInvoice.Generation.Internal.Drawers
{
	using System;
	using System.Drawing;
	using System.Linq;
	using SwissQRInvoice.Model;

	/// <summary>
	/// The receipt on the left: title, account and creditor, reference, debtor, amount and
	/// acceptance point, inside a 5 mm margin.
	/// </summary>
	internal class ReceiptSectionDrawer : SerialDrawer<ReceiptSectionDrawer>
	{
		private const int Margin = 5;

		/// <summary>
		/// The margin shrinks the area on every side: x=0, y=0, width=62, height=105 gives an area
		/// at (5, 5), 52 wide and 95 high.
		/// </summary>
		public ReceiptSectionDrawer(QRBaseDrawer drawer, Messages messages, int x, int y, int width, int height)
			: base(drawer, messages, x + Margin, y + Margin, width - (2 * Margin), height - (2 * Margin))
		{
		}

		public void Draw(SwissQRInvoicePayload invoice)
		{
			if (invoice == null)
			{
				throw new ArgumentNullException("invoice");
			}

			this.drawer.DrawTitle(this.messages.ReceiptTitle, this.x, this.y, this.width);
			// Fields start 7 mm below the area's top, below the title drawn at this.y.
			this.currentY = this.y + 7;
			this.DrawOptionalField(this.messages.Creditor, invoice.Account.FormatAsIban().Concat(invoice.Creditor.Format()).ToArray())
				.DrawOptionalField(this.messages.Reference, invoice.Reference.FormatAsReference(invoice.ReferenceType))
				.DrawDebtor(invoice.UltimateDebtor, 52, 20);

			// The amount sits 63 mm below the area's top, whatever number of fields were drawn
			// above it.
			this.DrawAmount(invoice, this.x, this.y + 63, 12, 30, 10);
			// The acceptance point is drawn bold and right-aligned across the full width.
			this.drawer.DrawString(this.messages.AcceptancePoint, this.x, this.y + 77, this.FieldTitleSize, Color.Black, this.width, HorizontalTextAlign.Right, true);
		}

		protected override int SingleLineFieldHeight
		{
			get { return 3; }
		}

		protected override double FieldTitleSize
		{
			get { return 6; }
		}

		protected override double LineTitleSize
		{
			get { return 12; }
		}
	}
}
