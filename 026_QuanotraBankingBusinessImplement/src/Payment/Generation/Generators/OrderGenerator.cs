using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation.Generators
{
	/// <summary>
	/// Extension methods used to generate an XML payment order.
	/// </summary>
	internal static class OrderGenerator
	{
		/// <summary>
		/// Generates an XML payment order.
		/// </summary>
		/// <param name="paymentOrder">The <see cref="IAtomicPayment"/>s, grouped in orders.</param>
		/// <param name="config">The config.</param>
		/// <param name="paymentFileId">The payment file id.</param>
		/// <param name="orderIndex">Index of the order.</param>
		/// <param name="debtor">The party having remitted payments.</param>
		/// <param name="isSalary">if set to <c>true</c> [is salary].</param>
		/// <param name="batchBooking">if set to <c>true</c> [batch booking].</param>
		/// <param name="adviceMode">Advice mode.</param>
		/// <param name="overrideChargeBearer">The charge bearer.</param>
		/// <param name="expressExecution">if set to <c>true</c> [express execution].</param>
		/// <returns>
		///    One or more Payment Identifications
		///    Xml representation of the order.
		/// </returns>
		/// <exception cref="PaymentGenerationException">Cannot generate an order if no payment is given</exception>
		/// <exception cref="PaymentGenerationException">Cannot generate order because maximum number of ISO B-level tags (999) has been exceeded</exception>
		public static Tuple<string, IEnumerable<string>, XElement> GenerateXmlOrder(
			this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config, Guid paymentFileId, int orderIndex, IParty debtor,
			bool isSalary, bool batchBooking, AdviceMode adviceMode, string overrideChargeBearer, bool expressExecution)
		{
			//	On regarde quel moyen de paiement est utilisé par chaque paiement taggué pour savoir comment ils seront groupés.
			var paymentGuesser = InterfaceProvider.Provide<IPaymentGuesser>();

			// An empty group has no payments to emit and could not be validated against the
			// schema, so it is rejected before the id is built.
			if (paymentOrder.Count() == 0)
			{
				throw new PaymentGenerationException("Cannot generate an order if no payment is given");
			}

			//	Le PaymentInformationIdentification n'est pas constante par PaymentOrder
			string xmlPaymentInformationIdentification = GeneratePaymentInformationIdentification(paymentFileId, orderIndex);

			//	Génération des transactions, obtention de l'identification des paiements générés
			var xmlTransactions = paymentOrder.GenerateXmlTransactions(config, overrideChargeBearer, debtor.Account?.Iban);

			// The guesser may adjust the requested batch booking and advice mode into a
			// combination it considers consistent. Item1 drives BtchBookg and Item2 the account
			// type.
			var preferences = paymentGuesser.GuessConsistentBatchBookingAdviceMode(batchBooking, adviceMode, isSalary);

			return new Tuple<string, IEnumerable<string>, XElement>(
					xmlPaymentInformationIdentification,
					xmlTransactions.Select((Tuple<string, XElement> t) => t.Item1),
					XmlExtensions.GetXElement("PmtInf",
						new object[]
						{
							// "Identification"
							XmlExtensions.GetXElement("PmtInfId", xmlPaymentInformationIdentification),

							// "Send Type"
							XmlExtensions.GetXElement("PmtMtd", paymentOrder.Key.PaymentMethod),

							// Multiple booking
							XmlExtensions.GetXElement("BtchBookg", preferences.Item1),

							GeneratePaymentTypeInfo(paymentOrder, config, isSalary, expressExecution),

							// Execution date
							XmlExtensions.GetXElement("ReqdExctnDt", paymentOrder.Key.RequestedExecutionDate.Value.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture)),

							// Debtor
							XmlExtensions.GetXElement("Dbtr",
								new object[] 
								{
									XmlExtensions.GetXElement("Nm", debtor.Name)
								}),

							// Debtor account information
							debtor.Account.Generate(config, preferences.Item2),

							// Debtor Financial institution
							debtor.FinancialInstitution.Generate(config),

							// Order information
							xmlTransactions.Select((Tuple<string, XElement> t) => t.Item2)
						}));
		}

		private static XElement GeneratePaymentTypeInfo(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config, bool isSalary, bool expressExecution)
		{
			if (isSalary)
			{
				return XmlExtensions.GetXElement("PmtTpInf",
							new object[]
							{
								// Priority
								XmlExtensions.GetXElement("InstrPrty", (expressExecution && (paymentOrder.Key.ServiceLevel != ServiceLevels.Sepa) ? @"HIGH" : null)),

								// Purpose
								XmlExtensions.GetXElement("CtgyPurp", 
									new object[] 
									{
										XmlExtensions.GetXElement("Cd", isSalary ? @"SALA" : null)
									}),

								// "Service level"
								XmlExtensions.GetXElement("SvcLvl", 
									new object[] 
									{
										XmlExtensions.GetXElement("Cd", paymentOrder.Key.ServiceLevel)
									}),

								// "Local instrument"
								XmlExtensions.GetXElement("LclInstrm", 
									new object[] 
									{
										XmlExtensions.GetXElement("Cd", paymentOrder.Key.LocalInstrument == LocalInstruments.Cpp ? paymentOrder.Key.LocalInstrument : null),
										XmlExtensions.GetXElement("Prtry", paymentOrder.Key.LocalInstrument != LocalInstruments.Cpp ? paymentOrder.Key.LocalInstrument : null)
									}),
							});
			}
			else
			{
				return XmlExtensions.GetXElement("PmtTpInf",
							new object[]
							{
								// Priority
								XmlExtensions.GetXElement("InstrPrty", (expressExecution && (paymentOrder.Key.ServiceLevel != ServiceLevels.Sepa) ? @"HIGH" : null))
							});
			}
		}


		private static XElement Generate(this IAccount debtorAccount, IUserConfig config, AdviceMode adviceMode)
		{
			if (debtorAccount != null)
			{
				var postalAccountUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils();

				return XmlExtensions.GetXElement("DbtrAcct",
							new object[]
							{
								// In the case we have an Iban we considere the Account Number as Other
								XmlExtensions.GetXElement("Id",
									new object[]
									{
										XmlExtensions.GetXElement("IBAN", InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils().Canonicalize(debtorAccount.Iban)),
										XmlExtensions.GetXElement("Othr", new object[]
											{
												// Note: In the case we have an account number, we need to convert the account number to a valid postal account
												XmlExtensions.GetXElement("Id", string.IsNullOrWhiteSpace(debtorAccount.Iban) ? (postalAccountUtils.IsValid(debtorAccount.Number) ? postalAccountUtils.Canonicalize(debtorAccount.Number) : debtorAccount.Number) : null)
											})
									}),

								XmlExtensions.GetXElement("Tp", XmlExtensions.GetXElement("Prtry", adviceMode.Convert()))
					});
			}
			else
			{
				return null;
			}
		}

		private static XElement Generate(this IFinancialInstitution debtorAgent, IUserConfig config)
		{
			if (debtorAgent != null)
			{
				var bic = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBicUtils().Canonicalize(debtorAgent.Bic);
				// A special BIC derived from the bank code takes precedence over the configured
				// BIC.
				var specialBic = debtorAgent.BankCode.GetSpecialBicFromBankCode();

				return XmlExtensions.GetXElement("DbtrAgt",
							new object[]
							{
								XmlExtensions.GetXElement("FinInstnId", new object[]
								{
									// L'attribut ClrSysMmbId permet de mentionner un code national identifiant la banque
									XmlExtensions.GetXElement("BIC", specialBic ?? bic),
									XmlExtensions.GetXElement("ClrSysMmbId", new object[]
										{
											XmlExtensions.GetXElement("ClrSysId",
												new object[]
												{
													XmlExtensions.GetXElement("Cd", string.IsNullOrWhiteSpace(debtorAgent.Bic) && (specialBic == null) ? debtorAgent.BankCodeType : null)
												}),
											XmlExtensions.GetXElement("MmbId", string.IsNullOrWhiteSpace(debtorAgent.Bic) && (specialBic == null) ? debtorAgent.BankCode : null)
										})
								})
					});
			}
			else
			{
				return null;
			}
		}

		private static string GeneratePaymentInformationIdentification(Guid paymentFileId, int orderIndex)
		{
			// Only three digits are available for the order index, so more than 999 orders cannot
			// fit into one file.
			if (orderIndex > 999)
			{
				throw new PaymentGenerationException(string.Format("Cannot generate order because maximum number of ISO B-level tags (999) has been exceeded ({0})", orderIndex));
			}

			string xmlPaymentInformationIdentification = paymentFileId.ToString("N") + orderIndex.ToString(CultureInfo.InvariantCulture).PadLeftZeroes(3);
			return xmlPaymentInformationIdentification;
		}
	}	
}
