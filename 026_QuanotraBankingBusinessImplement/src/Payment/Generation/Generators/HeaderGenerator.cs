using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation.Generators
{
	/// <summary>
	/// Extension methods used to generate the Payment File Header from a list of <see cref="IAtomicPayment"/>s.
	/// </summary>
	internal static class HeaderGenerator
	{
		/// <summary>
		/// Generates the header of a payment file.
		/// </summary>
		/// <param name="paymentOrders">The <see cref="IAtomicPayment"/>s, grouped in orders.</param>
		/// <param name="config">The config.</param>
		/// <param name="softwareName">The software name.</param>
		/// <param name="softwareVersion">The software version.</param>
		/// <param name="paymentFileId">The payment file id.</param>
		/// <param name="debtor">The party having remitted payments.</param>
		/// <param name="isoSpecifications">The ISO specifications.</param>
		/// <param name="sequenceNumber">The sequence number.</param>
		/// <returns>
		/// - File message id
		/// - The header of the file
		/// </returns>
		public static Tuple<string, XElement> GenerateXmlHeader(
			this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config,
			string softwareName, string softwareVersion, Guid paymentFileId, IParty debtor, IsoSpecifications? isoSpecifications, int sequenceNumber)
		{
			var creationDate = DateTime.Now;
			var controlSum = paymentOrders.ComputeControlSum();
			var nbOfTransactions = paymentOrders.ComputeNbOfTransactions();

			// The "N" format gives 32 hex digits without dashes. This is returned as the file id,
			// while MsgId adds the sequence suffix.
			var fileMessageIdentification = paymentFileId.ToString("N");
			// For example, sequence 7 gives the id followed by "007", which is 35 characters in
			// total.
			var messageIdentification = GenerateMessageIdentification(fileMessageIdentification, sequenceNumber);

			InterfaceProvider.Provide<ILogger>().WriteLine(
				config,
				String.Format(CultureInfo.InvariantCulture, "Business::Generation - Sequence number is {0}, control sum is {1} and no of transactions is {2}", sequenceNumber, controlSum, nbOfTransactions));

			return new Tuple<string, XElement>(fileMessageIdentification,
				XmlExtensions.GetXElement("GrpHdr",
					new object[] {
						XmlExtensions.GetXElement("MsgId", messageIdentification),
						XmlExtensions.GetXElement("CreDtTm", creationDate.GetText(isoSpecifications)),
						XmlExtensions.GetXElement("NbOfTxs", nbOfTransactions.ToString(CultureInfo.InvariantCulture)),
						XmlExtensions.GetXElement("CtrlSum", controlSum.ToString(CultureInfo.InvariantCulture)),
						paymentOrders.ElementAt(0).GenerateInitiationParty(config, softwareName, softwareVersion, debtor)
					}));
		}

		private static XElement GenerateInitiationParty(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config, string softwareName, string softwareVersion, IParty debtor)
		{
			return XmlExtensions.GetXElement("InitgPty",
				new object[]
				{
					XmlExtensions.GetXElement("Nm", debtor.Name),
					XmlExtensions.GetXElement("CtctDtls",
						new object[]
						{
							XmlExtensions.GetXElement("Nm", (softwareName.EnsureNull() ?? config.SoftwareName) + @"/Quanotra SA"),
							XmlExtensions.GetXElement("Othr", softwareVersion.EnsureNull() ?? config.SoftwareVersion)
						})
				});
		}

		private static decimal ComputeControlSum(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders)
		{
			// SelectMany never returns null, so the null check is inert. An empty input gives a
			// sum of 0.
			return (paymentOrders
				.SelectMany((IGrouping<PaymentOrderKey, IAtomicPayment> o) => o.Select(p => p.Amount)))?.Sum() ?? 0.0M;
		}

		private static decimal ComputeNbOfTransactions(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders)
		{
			// This counts every payment across all orders, not the number of orders. For example,
			// orders of 3 and 2 payments give 5.
			return paymentOrders.Select((IGrouping<PaymentOrderKey, IAtomicPayment> o) => o.Count()).Sum();
		}

		private static string GenerateMessageIdentification(string fileIdentification, int sequenceNumber)
		{
			// The sequence gets only three digits, so 999 is the highest value that keeps MsgId at
			// a fixed length. There is no lower bound check.
			if (sequenceNumber > 999)
			{
				throw new MaximumTransmissionsException("Order has exceeded maximum number of possible transmissions (999). Please delete and recreate it");
			}

			return fileIdentification +
				   sequenceNumber.ToString(CultureInfo.InvariantCulture).PadLeftZeroes(3);
		}

		#region Utils
		private static String GetText(this DateTime dateTime, IsoSpecifications? isoSpecifications)
		{
			// The SIX (2009 schema) variant gets seconds only with no offset. Other versions add milliseconds
			// and the local UTC offset, for example 2024-01-02T03:04:05.678+01:00.
			string format =
				isoSpecifications.HasValue && (isoSpecifications.Value == IsoSpecifications.Six) ?
				@"yyyy'-'MM'-'dd'T'HH':'mm':'ss" :
				@"yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";
			return dateTime.ToString(format, CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
