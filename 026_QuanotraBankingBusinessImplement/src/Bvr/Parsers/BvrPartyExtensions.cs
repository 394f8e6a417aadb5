/*
 * Turns party data from deserialized payment messages into the program's model objects: postal
 * addresses, financial institutions and accounts. Each kind has three overloads with the same
 * logic, one for each message class set: the camt.054 version 2 classes, the camt.054 version 4
 * classes and the camt.053 version 4 classes. Every method returns null for a null input and
 * builds its result through a factory fetched from InterfaceProvider on each call. The institution
 * extractors call the address extractor of the same message version to get the institution's
 * postal address.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;
using System;
using System.Linq;
using V4 = Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
	internal static class BvrPartyExtensions
	{
		/// <summary>
		/// Free-text address lines take precedence. When AdrLine is present, its lines are joined
		/// with the platform newline into one unstructured address that carries only the country,
		/// and the structured fields are ignored; for example, two lines A and B become A, newline,
		/// B. Otherwise the street, building number, postal code, town and country form a
		/// structured address, with the factory's last argument left null.
		/// </summary>
		public static IAddress ExtractAddress(this PostalAddress6 address)
		{
			if (address != null)
			{
				IAddressFactory addressFactory = InterfaceProvider.Provide<IAddressFactory>();

				if (address.AdrLine != null)
				{
					return addressFactory.CreateUnstructured(string.Join(Environment.NewLine, address.AdrLine), address.Ctry);
				}

				string street = address.StrtNm;
				string buildingNumber = address.BldgNb;
				string country = address.Ctry;
				string city = address.TwnNm;
				string zipCode = address.PstCd;
				return addressFactory.CreateStructured(street, buildingNumber, zipCode, city, country, null);
			}

			return null;
		}

		/// <summary>
		/// Same rules as the version 2 overload, applied to the camt.054 version 4 address class.
		/// </summary>
		public static IAddress ExtractAddress(this V4.PostalAddress6 address)
		{
			if (address != null)
			{
				IAddressFactory addressFactory = InterfaceProvider.Provide<IAddressFactory>();

				if (address.AdrLine != null)
				{
					return addressFactory.CreateUnstructured(string.Join(Environment.NewLine, address.AdrLine), address.Ctry);
				}

				string street = address.StrtNm;
				string buildingNumber = address.BldgNb;
				string country = address.Ctry;
				string city = address.TwnNm;
				string zipCode = address.PstCd;
				return addressFactory.CreateStructured(street, buildingNumber, zipCode, city, country, null);
			}

			return null;
		}

		/// <summary>
		/// Same rules again, for the camt.053 version 4 address class.
		/// </summary>
		public static IAddress ExtractAddress(this Resources.Camt053.V4.PostalAddress6 address)
		{
			if (address != null)
			{
				IAddressFactory addressFactory = InterfaceProvider.Provide<IAddressFactory>();

				if (address.AdrLine != null)
				{
					return addressFactory.CreateUnstructured(string.Join(Environment.NewLine, address.AdrLine), address.Ctry);
				}

				string street = address.StrtNm;
				string buildingNumber = address.BldgNb;
				string country = address.Ctry;
				string city = address.TwnNm;
				string zipCode = address.PstCd;
				return addressFactory.CreateStructured(street, buildingNumber, zipCode, city, country, null);
			}

			return null;
		}

		/// <summary>
		/// The branch name is preferred, and the institution name is used only when the branch or
		/// its name is null. Every other field comes from the institution identification through
		/// null-conditional access, so a missing part gives null rather than an exception. The BIC
		/// is added by WithBic after CreateFromAll has built the institution from the name,
		/// address, clearing system code and member identification.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(this BranchAndFinancialInstitutionIdentification4 financialInstitution)
		{
			if (financialInstitution != null)
			{
				IFinancialInstitutionFactory financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

				string name = financialInstitution.BrnchId?.Nm ?? financialInstitution.FinInstnId?.Nm;
				string bic = financialInstitution.FinInstnId?.BIC;
				IAddress postalAddress = financialInstitution.FinInstnId?.PstlAdr?.ExtractAddress();
				string clearingSystemCode = financialInstitution.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
				string memberIdentification = financialInstitution.FinInstnId?.ClrSysMmbId?.MmbId;

				return financialInstitutionFactory
					.CreateFromAll(name, postalAddress, clearingSystemCode, memberIdentification)
					.WithBic(bic);
			}

			return null;
		}

		/// <summary>
		/// Identical logic, except that the BIC is read from BICFI and the address comes from the
		/// version 4 address overload.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(this V4.BranchAndFinancialInstitutionIdentification5 financialInstitution)
		{
			if (financialInstitution != null)
			{
				IFinancialInstitutionFactory financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

				string name = financialInstitution.BrnchId?.Nm ?? financialInstitution.FinInstnId?.Nm;
				string bic = financialInstitution.FinInstnId?.BICFI;
				IAddress postalAddress = financialInstitution.FinInstnId?.PstlAdr?.ExtractAddress();
				string clearingSystemCode = financialInstitution.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
				string memberIdentification = financialInstitution.FinInstnId?.ClrSysMmbId?.MmbId;

				return financialInstitutionFactory
					.CreateFromAll(name, postalAddress, clearingSystemCode, memberIdentification)
					.WithBic(bic);
			}

			return null;
		}

		/// <summary>
		/// The camt.053 form of the version 4 logic, which also reads BICFI.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(this Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitution)
		{
			if (financialInstitution != null)
			{
				IFinancialInstitutionFactory financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

				string name = financialInstitution.BrnchId?.Nm ?? financialInstitution.FinInstnId?.Nm;
				string bic = financialInstitution.FinInstnId?.BICFI;
				IAddress postalAddress = financialInstitution.FinInstnId?.PstlAdr?.ExtractAddress();
				string clearingSystemCode = financialInstitution.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
				string memberIdentification = financialInstitution.FinInstnId?.ClrSysMmbId?.MmbId;

				return financialInstitutionFactory
					.CreateFromAll(name, postalAddress, clearingSystemCode, memberIdentification)
					.WithBic(bic);
			}

			return null;
		}

		/// <summary>
		/// Only two kinds of identifier produce an account. A string item is taken as an IBAN
		/// without any check. A generic identification becomes an IBAN when it passes the IBAN or
		/// QR-IBAN check, and a plain account number otherwise. A null Id, a null item or any other
		/// item type gives null.
		/// </summary>
		public static IAccount ExtractAccount(this CashAccount16 account)
		{
			if (account != null)
			{
				IAccountFactory accountFactory = InterfaceProvider.Provide<IAccountFactory>();

				if (account.Id?.Item != null)
				{
					if (account.Id.Item is string)
					{
						return accountFactory.CreateFromIban((string)account.Id.Item);
					}
					else if (account.Id.Item is GenericAccountIdentification1)
					{
						var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils;
						var accountItem = (account.Id.Item as GenericAccountIdentification1).Id;

						if (ibanUtils.IsValid(accountItem) || ibanUtils.IsQrIban(accountItem))
						{
							return accountFactory.CreateFromIban(accountItem);
						}
						else
						{
							return accountFactory.CreateFromNumber(accountItem);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same branching, for the camt.054 version 4 account class and its own generic
		/// identification type.
		/// </summary>
		public static IAccount ExtractAccount(this V4.CashAccount24 account)
		{
			if (account != null)
			{
				IAccountFactory accountFactory = InterfaceProvider.Provide<IAccountFactory>();

				if (account.Id?.Item != null)
				{
					if (account.Id.Item is string)
					{
						return accountFactory.CreateFromIban((string)account.Id.Item);
					}
					else if (account.Id.Item is V4.GenericAccountIdentification1)
					{
						var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils;
						var accountItem = (account.Id.Item as V4.GenericAccountIdentification1).Id;

						if (ibanUtils.IsValid(accountItem) || ibanUtils.IsQrIban(accountItem))
						{
							return accountFactory.CreateFromIban(accountItem);
						}
						else
						{
							return accountFactory.CreateFromNumber(accountItem);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same branching, for the camt.053 version 4 account class.
		/// </summary>
		public static IAccount ExtractAccount(this Resources.Camt053.V4.CashAccount24 account)
		{
			if (account != null)
			{
				IAccountFactory accountFactory = InterfaceProvider.Provide<IAccountFactory>();

				if (account.Id?.Item != null)
				{
					if (account.Id.Item is string)
					{
						return accountFactory.CreateFromIban((string)account.Id.Item);
					}
					else if (account.Id.Item is Resources.Camt053.V4.GenericAccountIdentification1)
					{
						var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils;
						var accountItem = (account.Id.Item as Resources.Camt053.V4.GenericAccountIdentification1).Id;

						if (ibanUtils.IsValid(accountItem) || ibanUtils.IsQrIban(accountItem))
						{
							return accountFactory.CreateFromIban(accountItem);
						}
						else
						{
							return accountFactory.CreateFromNumber(accountItem);
						}
					}
				}
			}

			return null;
		}
	}
}
