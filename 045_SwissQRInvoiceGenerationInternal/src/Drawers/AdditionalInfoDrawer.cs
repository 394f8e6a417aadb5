/*
 * Draws the additional-information block of a bill: an optional line with the ultimate creditor's
 * address under the "in favor of" title, then up to two alternative-procedure lines. Each step
 * returns the drawer itself, so the three calls in Draw chain and stack their lines in that order.
 */
namespace SwissQRInvoice.Generation.Internal.Drawers
{
	using System;
	using System.Globalization;
	using SwissQRInvoice.Model;
	using System.Linq;

	internal class AdditionalInfoDrawer : SerialDrawer<AdditionalInfoDrawer>
	{
		public AdditionalInfoDrawer(QRBaseDrawer drawer, Messages messages, int x, int y, int width, int height) : base(drawer, messages, x, y, width, height)
		{

		}

		public void Draw(SwissQRInvoicePayload invoice)
		{
			if (invoice == null)
			{
				throw new ArgumentNullException("invoice");
			}

			this.DrawAddress(this.messages.InFavorOf, invoice.UltimateCreditor)
				.DrawAlternativeProcedure(1, invoice.Alt1, invoice.Alt1Payload)
				.DrawAlternativeProcedure(2, invoice.Alt2, invoice.Alt2Payload);
		}

		private AdditionalInfoDrawer DrawAddress(string name, SwissQRInvoiceAddressFields address)
		{
			var formattedAddress = address.Format();
			// Format gives an empty array for an address whose type is neither "S" nor "K", so
			// null is passed instead of an empty joined string.
			return this.DrawOptionalLine(name, this.SingleLineFieldHeight, formattedAddress.Length != 0 ? formattedAddress.Join(" ") : null);
		}

		private AdditionalInfoDrawer DrawAlternativeProcedure(int index, SwissQRInvoiceField rawField, AlternativeInformationPayload payload)
		{
			if (payload != null)
			{
				// The title reads like "{payload type} AV1:", formatted with the invariant
				// culture, but the printed value is the raw field text, not the parsed payload.
				return this.DrawOptionalLine(string.Format(CultureInfo.InvariantCulture, "{0} AV{1}:", payload.Type, index), this.SingleLineFieldHeight, rawField.Value);
			}

			// Returning this without drawing keeps the chain going when this procedure has no
			// payload.
			return this;
		}

		protected override int SingleLineFieldHeight
		{
			get { return 3; }
		}

		protected override double FieldTitleSize
		{
			get { return 7; }
		}

		protected override double LineTitleSize
		{
			get { return 18; }
		}
	}
}
