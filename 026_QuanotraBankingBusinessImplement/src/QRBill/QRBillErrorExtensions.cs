/*
 * Turns known library exceptions raised during QR-bill processing into QRBillException with a
 * specific error code, based on exact message text.
 */
using System;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Business.Implementation.QRBill
{
    internal static class QRBillErrorExtensions
	{
		/// <summary>
		/// Returns normally when the exception does not match, so the caller must rethrow or wrap
		/// it.
		/// </summary>
		internal static void TryThrowAsQRBillException(this Exception ex)
		{
			if (ex is ArgumentException && (ex.Message?.StartsWith("Invalid IBAN for specified reference type")).ToValue() == true)
			{
				// A message ending in "QRR" maps to InvalidCreditorIban; any other reference type
				// maps to InvalidCreditorQRIban.
				if (ex.Message.EndsWith("QRR"))
				{
					throw new QRBillException("A QR IBAN must be used instead of an IBAN for creditor", QRBillException.Errors.InvalidCreditorIban, ex);
				}
				else
				{
					throw new QRBillException("An IBAN must be used instead of a QR IBAN for creditor", QRBillException.Errors.InvalidCreditorQRIban, ex);
				}
			}
			else if (ex is FormatException && ex.Message == "Value cannot be mapped to a compact UID: 9 digits are required")
			{
				throw new QRBillException("The TVA format is incorrect", QRBillException.Errors.InvalidTVA, ex);
			}
		}
	}
}
