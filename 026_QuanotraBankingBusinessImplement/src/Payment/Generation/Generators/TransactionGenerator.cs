/*
 * Turns a group of atomic payments into ISO 20022 credit transfer transaction elements, one
 * CdtTrfTxInf per payment, each paired with the payment identification. GenerateXmlTransactions
 * walks the group and hands each payment to GenerateXmlTransaction. That method assembles payment
 * ids, type info, amount and charge bearer, then delegates to Generate overloads for creditor
 * agent, creditor, creditor account and remittance information. Those overloads branch on the
 * parsed payment type to decide which address, reference and text elements appear. No state is
 * shared between calls, and finance utilities are resolved from InterfaceProvider each time they
 * are needed.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using System.Globalization;
using System.Xml.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation.Generators
{
    internal static class TransactionGenerator
    {
        /// <summary>
        /// Evaluated lazily through yield, so nothing is built until the caller enumerates, and
        /// enumerating twice builds the XML twice. IsSalary comes from the group key, so every
        /// payment in one group is treated alike. The tuple's second item is whatever
        /// GenerateXmlTransaction returns, which may be null.
        /// </summary>
        public static IEnumerable<Tuple<string, XElement?>> GenerateXmlTransactions
        (
            this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder,
            IUserConfig config,
            string overrideChargeBearer,
            string debtorIban
        )
        {
            foreach (var payment in paymentOrder)
            {
                yield return new Tuple<string, XElement?>(payment.Identification, payment.GenerateXmlTransaction(config, paymentOrder.Key.IsSalary, overrideChargeBearer, debtorIban));
            }
        }

        /// <summary>
        /// Prefixes the identification with INS. For example, identification T-17 gives InstrId
        /// INST-17, while EndToEndId keeps T-17. A null identification interpolates as empty,
        /// giving INS.
        /// </summary>
        private static string? GenerateInstructionIdentification(string transactionIdentification)
        {
            return $"INS{ transactionIdentification}";
        }

        /// <summary>
        /// CdtTrfTxInf
        /// </summary>
        private static XElement? GenerateXmlTransaction
        (
            this IAtomicPayment payment,
            IUserConfig config,
            bool isSalary,
            string overrideChargeBearer,
            string debtorIban
        )
        {
            // Payment.Type holds the enum name written by the factories with ToString, so it must
            // parse back to a PaymentType member.
            var paymentType = payment.Type.ToEnum<PaymentType>();
            // Children appear in argument order. Amount must be set, because .Value on a null
            // amount throws InvalidOperationException. It is formatted with the invariant culture,
            // so 1234.50 is written with a point on any machine. ChrgBr is Slev for Sepa
            // regardless of input. Otherwise the override wins unless EnsureNull reduces it to
            // null, in which case payment.ChargeBearer is used. Creditor must be non-null here,
            // because its Name is read for the remittance.
            return XmlExtensions.GetXElement
            (
                "CdtTrfTxInf",
                XmlExtensions.GetXElement
                (
                    "PmtId",
                    XmlExtensions.GetXElement("InstrId", GenerateInstructionIdentification(payment.Identification)),
                    XmlExtensions.GetXElement("EndToEndId", payment.Identification)
                ),
                GeneratePaymentTypeInfo(payment, config, isSalary),
                XmlExtensions.GetXElement
                (
                    "Amt",
                    XmlExtensions.GetXElement
                    (
                        "InstdAmt",
                        new XAttribute("Ccy", payment.Currency),
                        payment.Amount!.Value.ToString(CultureInfo.InvariantCulture)
                     )
                ),
                XmlExtensions.GetXElement("ChrgBr", paymentType == PaymentType.Sepa ? ChargeBearers.Slev : (overrideChargeBearer.EnsureNull() ?? payment.ChargeBearer)),
                payment.Creditor.Generate(config, paymentType),
                payment.RemittanceInformation.Generate(config, payment.Creditor!.Name, paymentType, debtorIban)
            );
        }

        /// <summary>
        /// Salary groups get no PmtTpInf at all. Otherwise the local instrument lands in exactly
        /// one child: Cpp goes under Cd, and anything else, such as Ch01 or Ch03, goes under Prtry.
        /// A null instrument is not Cpp, so Prtry receives null.
        /// </summary>
        private static XElement? GeneratePaymentTypeInfo(this IAtomicPayment payment, IUserConfig config, bool isSalary)
        {
            return isSalary
                ? null
                : XmlExtensions.GetXElement
                (
                    "PmtTpInf",
                    XmlExtensions.GetXElement
                    (
                        "SvcLvl",
                        XmlExtensions.GetXElement("Cd", payment.ServiceLevel)
                    ),
                    XmlExtensions.GetXElement
                    (
                        "LclInstrm",
                        XmlExtensions.GetXElement("Cd", payment.LocalInstrument == LocalInstruments.Cpp ? payment.LocalInstrument : null),
                        XmlExtensions.GetXElement("Prtry", payment.LocalInstrument != LocalInstruments.Cpp ? payment.LocalInstrument : null)
                    )
                );
        }

        /// <summary>
        /// CdtrAgt + Cdtr + CdtrAcct
        /// </summary>
        private static IEnumerable<XElement>? Generate
        (
            this IParty? creditor,
            IUserConfig config,
            PaymentType type
        )
        {
            // A missing creditor drops agent, creditor and account together.
            if (creditor == null)
            {
                return null;
            }

            // List order is output order: CdtrAgt, then Cdtr, then CdtrAcct. Entries are null when
            // the agent or account is absent, and the null-forgiving return passes them on as they
            // are.
            var list = new List<XElement?>();

            list.Add(creditor.FinancialInstitution.Generate(config));

            // The creditor's postal address is omitted for Isr payments only; every other type
            // writes it inside Cdtr.
            list.Add
            (
                XmlExtensions.GetXElement
                (
                    "Cdtr",
                    XmlExtensions.GetXElement("Nm", creditor.Name),
                    // Address:StrtNm, BldgNb, Pstcd, TwnNm, Country, AdrLine
                    type != PaymentType.Isr ? creditor.Address.Generate(config) : null
                )
            );

            // CdtrAcct
            list.Add(creditor.Account.Generate(config));

            return list!;
        }

        private static XElement? Generate
        (
            this IAccount? creditorAccount,
            IUserConfig config
        )
        {
            if (creditorAccount == null)
            {
                return null;
            }

            // With a blank IBAN, Othr/Id carries the account number: canonicalized when the postal
            // account utilities accept it, raw otherwise. With an IBAN present, Othr/Id gets null
            // and the IBAN is written canonicalized.
            var postalAccountUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils();

            return XmlExtensions.GetXElement
            (
                "CdtrAcct",
                XmlExtensions.GetXElement
                (
                    "Id",
                    XmlExtensions.GetXElement("IBAN", InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils().Canonicalize(creditorAccount.Iban)),
                    XmlExtensions.GetXElement
                    (
                        "Othr",
                        XmlExtensions.GetXElement("Id",
                            String.IsNullOrWhiteSpace(creditorAccount.Iban)
                            ? postalAccountUtils.IsValid(creditorAccount.Number)
                            ? postalAccountUtils.Canonicalize(creditorAccount.Number)
                            : creditorAccount.Number
                            : null
                        )
                    )
                )
            );
        }

        private static XElement? Generate
        (
            this IFinancialInstitution? creditorAgent,
            IUserConfig config
        )
        {
            if (creditorAgent == null)
            {
                return null;
            }

            // The given BIC is canonicalized even when blank. A special BIC derived from the bank
            // code, when one exists, takes its place in the BIC element.
            var bic = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBicUtils().Canonicalize(creditorAgent.Bic);
            // Clearing Cd and MmbId are written only when the given BIC is blank and no special
            // BIC exists. Nm and PstlAdr depend only on the given BIC being blank. Example: a
            // blank BIC whose bank code maps to a special BIC gives BIC, Nm and address with no
            // clearing member. A blank BIC with no special BIC gives BankCodeType, BankCode, Nm
            // and address.
            var specialBic = PainConverterExtensions.GetSpecialBicFromBankCode(creditorAgent.BankCode);

            /* CdtrAgt
             * <FinInstnId>
             *      <BIC> (CHDQXXXXXXX)
             *      <ClrSysMmbId>
             *          <ClrSysId>
             *              <Cd> (CHBCC0)
             *          </ClrSysId>
             *          <MmbId> (bank code: 09009)</MmbId>
             *      </ClrSysMmbId>
             *      <Nm>nom de la banque dans certains cas</Nm>
             *      <PstlAdr> addresse de la banque si pas de bic</PstlAdr>
            </FinInstnId>
             */
            var financialInstitution = XmlExtensions.GetXElement
            (
                "FinInstnId",
                XmlExtensions.GetXElement("BIC", (specialBic ?? bic)),
                XmlExtensions.GetXElement
                (
                     "ClrSysMmbId",
                    XmlExtensions.GetXElement
                    (
                         "ClrSysId",
                         XmlExtensions.GetXElement("Cd", (String.IsNullOrWhiteSpace(creditorAgent.Bic) && specialBic == null ? creditorAgent.BankCodeType : null)) // BankCodeType == CHBCC0...
                    ),
                    XmlExtensions.GetXElement("MmbId", (String.IsNullOrWhiteSpace(creditorAgent.Bic) && specialBic == null ? creditorAgent.BankCode : null))
                ),
                XmlExtensions.GetXElement("Nm", (String.IsNullOrWhiteSpace(creditorAgent.Bic) ? creditorAgent.Name : default)),
                (String.IsNullOrWhiteSpace(creditorAgent.Bic) ? creditorAgent.Address.Generate(config) : default)
            );

            // FinInstnId is wrapped in CdtrAgt here, so the creditor generator adds the result
            // directly to its list.
            return XmlExtensions.GetXElement("CdtrAgt", financialInstitution);
        }

        /// <summary>
        /// RmtInf
        /// </summary>
        private static XElement? Generate
        (
            this IRemittanceInformation? remittanceInfo,
            IUserConfig config,
            string creditorName,
            PaymentType type,
            string debtorIban
        )
        {
            if (remittanceInfo == null)
            {
                return null;
            }

            // The communication becomes the additional info for QR-IBAN payments and whenever a
            // creditor reference exists. Otherwise GetDefaultAdditionalInfo supplies the text,
            // which is null whenever a communication is present.
            var additionalInfo = remittanceInfo.CommunicationAsAdditionalInfo(type)
                ? remittanceInfo.Communication
                : remittanceInfo.GetDefaultAdditionalInfo(creditorName, debtorIban);

            // Ustrd holds the communication only when it is not used as additional info and there
            // is no reference number. Example: a Domestic payment with communication Invoice 12
            // and neither reference gives Ustrd Invoice 12 and no additional info. Adding a
            // creditor reference moves that text into AddtlRmtInf beside an SCOR type.
            return XmlExtensions.GetXElement
            (
                "RmtInf",
                XmlExtensions.GetXElement
                (
                    "Ustrd",
                    !remittanceInfo.CommunicationAsAdditionalInfo(type) && String.IsNullOrWhiteSpace(remittanceInfo.ReferenceNumber) ? remittanceInfo.Communication : default
                ),
                XmlExtensions.GetXElement
                (
                    "Strd",
                    XmlExtensions.GetXElement
                    (
                        "CdtrRefInf",
                        remittanceInfo.GenerateReferenceType(config, type),
                        remittanceInfo.GenerateReference(config, type)
                    ),
                    XmlExtensions.GetXElement
                    (
                        "AddtlRmtInf",
                        additionalInfo
                    )
                )
            );
        }

        private static string? GetDefaultAdditionalInfo
        (
            this IRemittanceInformation remittanceInfo,
            string creditorName,
            string debtorIban
        )
        {
            // Any non-blank communication suppresses the default text.
            if (!String.IsNullOrWhiteSpace(remittanceInfo.Communication))
            {
                return null;
            }

            // The cast to the concrete IbanUtils is needed for GetBankCode. If the factory returns
            // another implementation, the as cast yields null and the next line throws
            // NullReferenceException.
            var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as Implementation.Utils.IbanUtils;
            var bankCode = ibanUtils!.GetBankCode(debtorIban);

            // Only a debtor IBAN with bank code 09000 gets a default. That default is the
            // accounting text, or the creditor name when EnsureNull reduces that text to null; any
            // other bank code gives null.
            return bankCode == "09000"
                ? remittanceInfo.AccountingText.EnsureNull() ?? creditorName
                : null;
        }

        /// <summary>
        /// PstlAdr
        /// </summary>
        private static XElement? Generate
        (
            this IAddress? creditorAddress,
            IUserConfig config
        )
        {
            if (creditorAddress == null)
            {
                return null;
            }

            // StrtNm falls back to the postal box when EnsureNull reduces the street name to null.
            // Ctry goes through ValidCountry, and any AdrLine elements follow the structured
            // fields.
            return XmlExtensions.GetXElement
            (
                "PstlAdr",
                XmlExtensions.GetXElement("StrtNm", creditorAddress.StreetName.EnsureNull() ?? creditorAddress.PostalBox),
                XmlExtensions.GetXElement("BldgNb", creditorAddress.BuildingNumber),
                XmlExtensions.GetXElement("PstCd", creditorAddress.Postcode),
                XmlExtensions.GetXElement("TwnNm", creditorAddress.TownName),
                XmlExtensions.GetXElement("Ctry", creditorAddress.ValidCountry()),
                creditorAddress.GenerateUnstructured(config)
            );
        }

        private static XElement[]? GenerateUnstructured
        (
            this IAddress? creditorAddress,
            IUserConfig config
        )
        {
            if (creditorAddress == null)
            {
                return null;
            }

            // AdrLine is used only for a purely unstructured address: street, building number,
            // postcode and town all blank, with Unstructured set. Only the first two lines are
            // kept, so an unstructured text of three lines A, B and C gives AdrLine A and AdrLine
            // B.
            if (String.IsNullOrWhiteSpace(creditorAddress.StreetName) &&
                String.IsNullOrWhiteSpace(creditorAddress.BuildingNumber) &&
                String.IsNullOrWhiteSpace(creditorAddress.Postcode) &&
                String.IsNullOrWhiteSpace(creditorAddress.TownName) &&
                !String.IsNullOrWhiteSpace(creditorAddress.Unstructured))
            {
                return creditorAddress.Unstructured.SplitOnNewLine()
                   .Take(2)
                   .Select(line => XmlExtensions.GetXElement("AdrLine", line))
                   .ToArray();
            }
            // Any structured field present means no AdrLine elements are produced.
            return default!;
        }

        /// <summary>
        /// Tp
        /// </summary>
        private static XElement? GenerateReferenceType(this IRemittanceInformation? remittanceInfo, IUserConfig config, PaymentType type)
        {
            if (remittanceInfo == null)
            {
                return null;
            }

            // Tp is built independently of Ref. SCOR marks a creditor reference on any type except
            // QR-IBAN, and QRR marks a reference number only on QR-IBAN. In every other
            // combination both children get null.
            return XmlExtensions.GetXElement
            (
                "Tp",
                XmlExtensions.GetXElement
                (
                    "CdOrPrtry",
                    XmlExtensions.GetXElement("Cd", type != PaymentType.DomesticQrIban && !String.IsNullOrWhiteSpace(remittanceInfo.CreditorReference) ? "SCOR" : null),
                    XmlExtensions.GetXElement("Prtry", type == PaymentType.DomesticQrIban && !String.IsNullOrWhiteSpace(remittanceInfo.ReferenceNumber) ? "QRR" : null)
                )
            );
        }

        /// <summary>
        /// Ref
        /// </summary>
        private static XElement? GenerateReference
        (
            this IRemittanceInformation? remittanceInfo,
            IUserConfig config,
            PaymentType type
        )
        {
            if (remittanceInfo == null)
            {
                return null;
            }

            var finance = InterfaceProvider.Provide<IFinanceUtilsFactory>();

            // A non-blank reference number takes precedence, so a creditor reference is not
            // written when both exist.
            if (!String.IsNullOrWhiteSpace(remittanceInfo.ReferenceNumber))
            {
                var canonicalized = finance.CreateReferenceNumberUtils().Canonicalize(remittanceInfo.ReferenceNumber);
                // QR-IBAN references shorter than 27 characters are left-padded with zeroes; for
                // example, a canonical 12345 becomes 22 zeroes followed by 12345. Other types, and
                // values of 27 or more characters, pass unchanged.
                return XmlExtensions.GetXElement
                (
                    "Ref",
                    type == PaymentType.DomesticQrIban && !String.IsNullOrWhiteSpace(canonicalized) && canonicalized.Length < 27
                        ? canonicalized?.PadLeftZeroes(27)
                        : canonicalized
                );
            }

            // A creditor reference is never written for Isr or QR-IBAN payments.
            return !String.IsNullOrWhiteSpace(remittanceInfo.CreditorReference) && type != PaymentType.Isr && type != PaymentType.DomesticQrIban
                ? XmlExtensions.GetXElement("Ref", finance.CreateCreditorReferenceUtils().Canonicalize(remittanceInfo.CreditorReference))
                : null;
        }

        /// <summary>
        /// True for every QR-IBAN payment, and for other types only when a creditor reference is
        /// present.
        /// </summary>
        private static bool CommunicationAsAdditionalInfo(this IRemittanceInformation remittanceInformation, PaymentType paymentType)
        {
            return paymentType == PaymentType.DomesticQrIban || !String.IsNullOrWhiteSpace(remittanceInformation.CreditorReference);
        }

        /// <summary>
        /// Maps UK to GB; any other country, and a null address or country, passes through
        /// unchanged.
        /// </summary>
        private static string? ValidCountry(this IAddress? address)
        {
            return address?.Country == "UK" ? "GB" : address?.Country;
        }
    }
}
