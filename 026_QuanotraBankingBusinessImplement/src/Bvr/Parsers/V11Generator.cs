/*
 * Converts between BVR notifications and fixed-width v11 records. The two GenerateFrom methods
 * read a type 3 or type 4 record into a notification through the notification factory, and
 * GenerateLine writes a notification back out as a type 4 record. Every result keeps its record
 * text through WithV11Line. The offsets GenerateLine writes are the same ones
 * GenerateFromType4Line reads.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Bvr;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
	internal class V11Generator
	{
		public IBvrNotification GenerateLine(IUserConfig config, IBvrNotification notification)
		{
			// The field widths add up to 200, the type 4 length, provided each pad returns exactly
			// its width: code 2, type code 1, origin 2, constant 1, client number 9, reference 27,
			// currency 3, filler 2, amount 10, blank 35, three dates of 8 each, rejection code 1,
			// tax currency 3, filler 2, tax amount 4 and blank 74.
			var v11Line = notification.TransactionCode.PadLeftZeroes(2)
				+ notification.TransactionCode.GenerateTransactionTypeCode(notification.IsCredit, notification.ReversalIndicator).PadLeftZeroes(1)
				+ notification.BankTransactionCode.GenerateOrigin().PadLeftZeroes(2)
				+ "1".PadLeftZeroes(1)
				+ notification.ClientBvrNumber.PadLeftZeroes(9)
				+ notification.BvrReferenceNumber.PadLeftZeroes(27)
				+ notification.Currency.PadRightSpaces(3)
				+ "".PadLeftZeroes(2)
				+ notification.Amount.PadWithoutDot(10)
				+ "".PadRightSpaces(35)
				+ notification.SubmissionDate.Format()
				+ notification.ProcessingDate.Format()
				+ notification.AccountingDate.Format()
				+ notification.RejectionCode.PadLeftZeroes(1)
				+ notification.TaxCurrency.PadRightSpaces(3)
				+ "".PadLeftZeroes(2)
				+ notification.TaxAmount.PadWithoutDot(4)
				+ "".PadRightSpaces(74);

			return notification.WithV11Line(v11Line);
		}

		/// <summary>
		/// Example of the credit flag: code 002 has first digit 0 and third digit 2, so both tests
		/// are true and the record is a credit. Code 005 fails only the third-digit test and is a
		/// debit.
		/// </summary>
		public IBvrNotification GenerateFromType3Line(IUserConfig config, string identification, string fileName, string line)
		{
			// Type 3 offsets: 0–2 code, 3–11 client number, 12–38 reference, 39–48 amount, 59–76
			// submission, processing and accounting dates (yyMMdd), 86 rejection code. The currency
			// is always CHF.
			return InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
				identification: identification,
				status: BvrStatuses.Unacked,
				transactionCode: null,
				bankTransactionCode: null,
				isCredit: line.Substring(0, 3).GenerateIsCreditFromType3(),
				reversalIndicator: null,
				clientBvrNumber: line.Substring(3, 9),
				clientQrIban: null,
				bvrReferenceNumber: line.Substring(12, 27),
				currency: "CHF",
				amount: line.Substring(39, 10).ToDecimal(),
				debtor: null,
				creditor: null,
				comptabilisationDate: line.Substring(71, 6).ToType3Date(),
				processingDate: line.Substring(65, 6).ToType3Date(),
				submissionDate: line.Substring(59, 6).ToType3Date(),
				rejectionCode: line.Substring(86, 1),
				taxCurrency: null,
				taxAmount: null,
				bvImageRef: null,
				fileName: fileName
				).WithV11Line(line);
		}

		/// <summary>
		/// Type 4 offsets: 0–1 transaction code, 2 type code, 3–4 origin, 42–44 currency, 47–56
		/// amount, 92–115 submission, processing and accounting dates (yyyyMMdd, as GenerateLine
		/// writes them), 116 rejection code, 117–119 tax currency, 122–125 tax amount.
		/// </summary>
		public IBvrNotification GenerateFromType4Line(IUserConfig config, string identification, string fileName, string line)
		{
			// Type code 3 keeps and type code 2 inverts the credit sense of the transaction code,
			// where only 06 and 46 count as debit codes. Any other type code gives a credit, and
			// every type code except 1 sets the reversal flag. Amounts are read in hundredths, so
			// 0000012345 becomes 123.45.
			return InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
				identification: identification,
				status: BvrStatuses.Unacked,
				transactionCode: line.Substring(0, 2),
				bankTransactionCode: line.Substring(3, 2).GenerateBankTransactionCodeFromType4(),
				isCredit: line.Substring(2, 1).GenerateIsCreditFromType4(line.Substring(0, 2)),
				reversalIndicator: line.Substring(2, 1).GenerateReversalIndicatorFromType4(),
				clientBvrNumber: line.Substring(6, 9),
				clientQrIban: null,
				bvrReferenceNumber: line.Substring(15, 27),
				currency: line.Substring(42, 3),
				amount: line.Substring(47, 10).ToDecimal(),
				debtor: null,
				creditor: null,
				comptabilisationDate: line.Substring(108, 8).ToType4Date(),
				processingDate: line.Substring(100, 8).ToType4Date(),
				submissionDate: line.Substring(92, 8).ToType4Date(),
				rejectionCode: line.Substring(116, 1),
				taxCurrency: line.Substring(117, 3),
				taxAmount: line.Substring(122, 4).ToDecimal(),
				bvImageRef: null,
				fileName: fileName
				).WithV11Line(line);
		}
	}
}
