/*
 * Turns payment groups, one group per payment order, into a customer credit transfer initiation
 * XML document plus its file definition. GenerateFile rejects an empty input. GenerateXDocument
 * then sets the XML namespace, builds the group header through HeaderGenerator and one PmtInf
 * element per order through OrderGenerator, and wraps them under Document/CstmrCdtTrfInitn. The
 * input sequence is enumerated several times (count, header totals, orders), so it must yield the
 * same groups on each pass. The header's message id and the per-order payment id map feed the file
 * definition returned with the document.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation.Generators
{
	/// <summary>
	/// Extension methods used to generate a <see cref="IPaymentFile"/> from a list of <see cref="IAtomicPayment"/>s.
	/// </summary>
	internal static class FileGenerator
	{
		/// <summary>
		/// Generates a payment file.
		/// </summary>
		/// <param name="paymentOrders">The <see cref="IAtomicPayment"/>s, grouped in orders.</param>
		/// <param name="config">The config.</param>
		/// <param name="softwareName">The software name.</param>
		/// <param name="softwareVersion">The software version.</param>
		/// <param name="paymentFileId">The payment file id.</param>
		/// <param name="debtor">The party having remitted payments.</param>
		/// <param name="generationOptions">The generation options.</param>
		/// <param name="sequenceNumber">The sequence number.</param>
		/// <returns>The <see cref="PaymentFile"/>.</returns>
		public static PaymentFile GenerateFile(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, string softwareName, string softwareVersion, Guid paymentFileId, IParty debtor, IOrderGenerationOptions generationOptions, int sequenceNumber)
		{
			// An empty sequence is rejected here because the header reads the first order, via
			// ElementAt(0), for its initiating party.
			if (paymentOrders.Count() == 0)
			{
				throw new PaymentGenerationException("Cannot generate a file if no payment order is given");
			}

			var paymentFileDefinitionAndDocument = paymentOrders.GenerateXDocument(config, softwareName, softwareVersion, paymentFileId, debtor, generationOptions, sequenceNumber);
			return new PaymentFile(paymentFileDefinitionAndDocument.Item1.Identification, paymentFileDefinitionAndDocument.Item2, paymentFileDefinitionAndDocument.Item1, generationOptions?.IsoSpecifications);
		}

		private static Tuple<IPaymentFileDefinition, XDocument> GenerateXDocument(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, string softwareName, string softwareVersion, Guid paymentFileId, IParty debtor, IOrderGenerationOptions generationOptions, int sequenceNumber)
		{
			// Set first, before the header and orders are generated; when generationOptions is
			// null a null specification is passed on.
			XmlExtensions.SetXmlNamespace(generationOptions?.IsoSpecifications);
			var header = paymentOrders.GenerateXmlHeader(config, softwareName, softwareVersion, paymentFileId, debtor, generationOptions?.IsoSpecifications, sequenceNumber);
			var ordersResult = paymentOrders.GenerateXmlOrders(config, paymentFileId, debtor, generationOptions);

			// header.Item1 is the file GUID in "N" format (32 hex digits, no dashes), and
			// ordersResult.Item1 maps each PmtInfId to the ids of that order's payments.
			var paymentFileDefinition = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>().Create(paymentFileId, header.Item1, ordersResult.Item1, sequenceNumber, false);

			// Under CstmrCdtTrfInitn the group header comes first, then every PmtInf element in
			// input order.
			var document = new XDocument(
				XmlExtensions.GetXElement("Document",
					new object[] {
						XmlExtensions.GetXsiAttribute(generationOptions?.IsoSpecifications), XmlExtensions.GetSchemaLocationAttribute(generationOptions?.IsoSpecifications),
						XmlExtensions.GetXElement("CstmrCdtTrfInitn", header.Item2, ordersResult.Item2)
					}));

			return new Tuple<IPaymentFileDefinition, XDocument>(paymentFileDefinition, document);
		}

		private static Tuple<Dictionary<String, IEnumerable<String>>, IEnumerable<XElement>> GenerateXmlOrders(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, Guid paymentFileId, IParty debtor, IOrderGenerationOptions generationOptions)
		{
			var paymentIds = new Dictionary<String, IEnumerable<string>>();
			var xmlPaymentOrders = new List<XElement>();
			// Special processings for salaries: AdviceMode must be "CollectiveAdviceWithNoDetails"
			// For these processings, override the asked wishes
			bool salaryBehavior = (generationOptions?.IsSalary).ToValue();
			// Salary orders override the caller's wishes: batch booking is forced on and the
			// advice mode becomes CollectiveAdviceWithNoDetails. Otherwise the advice mode falls
			// back to NoAdvice when the options or their AdviceMode are null.
			bool batchBooking = salaryBehavior || (generationOptions?.BatchBooking).ToValue();
			AdviceMode adviceMode = salaryBehavior ? AdviceMode.CollectiveAdviceWithNoDetails : generationOptions?.AdviceMode ?? AdviceMode.NoAdvice;

			// Indexes are 1-based. OrderGenerator appends the index, zero-padded to three digits,
			// to the file GUID, so order 7 gets "<guid>007"; an index above 999 throws
			// PaymentGenerationException.
			var orderIndex = 1;
			foreach (var paymentOrder in paymentOrders)
			{
				var xmlPaymentInformation = paymentOrder.GenerateXmlOrder(config, paymentFileId, orderIndex, debtor, salaryBehavior, batchBooking, adviceMode, generationOptions?.ChargeBearer.EnsureNull(), (generationOptions?.ExpressExecution).ToValue());
				// Keys stay unique because each order's id carries a distinct index;
				// Dictionary.Add would throw on a duplicate key.
				paymentIds.Add(xmlPaymentInformation.Item1, xmlPaymentInformation.Item2);
				xmlPaymentOrders.Add(xmlPaymentInformation.Item3);
				orderIndex++;
			}

			return new Tuple<Dictionary<String, IEnumerable<String>>, IEnumerable<XElement>>(paymentIds, xmlPaymentOrders);
		}
	}
}
