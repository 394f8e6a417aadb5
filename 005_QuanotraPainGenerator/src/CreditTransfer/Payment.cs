/*
 * Models one credit transfer and renders it as two pain.001 fragments: BuildXmlForBLevel builds
 * the PmtInf block for the debtor side, and BuildXmlForCLevel builds the CdtTrfTxInf block for the
 * single transaction. Each block comes from a yield-based sequence of child elements in a fixed
 * order, and nulls are filtered out, so a helper that returns null leaves its element out.
 * Subclasses supply the payment method and may override the virtual GetData hooks to add
 * service-level and local-instrument codes. At B level, batch booking and debit advice come from
 * EvaluateBatchBookingAndDebitAdvice, which layers built-in defaults, app settings and
 * current-user registry values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Quanotra.Common.Support.Extensions;

using Configuration = System.Configuration;


namespace Quanotra.Pain.Generator.CreditTransfer
{

    public abstract class Payment
    {

        /// <summary>
        /// Stored and exposed only; none of the XML builders in this class write it.
        /// </summary>
        private readonly string									billId;

        private readonly Debtor									debtor;

        private readonly Creditor								creditor;

        private readonly Account								creditorAccount;

        private readonly FinancialInstitution					creditorFinancialInstitution;

        private readonly Amount									amount;

        private readonly PaymentInformation						paymentInformation;

        private readonly Tools.SwiftString1To35 				endToEndIdentification;

        /// <summary>
        /// A null value leaves ChrgBr out of the B-level block.
        /// </summary>
        private readonly ChargeBearer?                          chargeBearer;

        private readonly Tools.Date                             requestedExecutionDate;

        /// <summary>
        /// Written twice with the same code: as CtgyPurp at B level and as Purp at C level.
        /// </summary>
        private readonly PaymentPurpose?						paymentPurpose;

        /// <summary>
        /// Used for the DbtrAcct Tp/Prtry value only when no override string reaches
        /// GetDataForDebitAdvice.
        /// </summary>
        private readonly DebitAdvice?							debitAdvice;

        #region Constructors

        /// <summary>
        /// Only debtor, amount and end-to-end identification are checked for null. A null creditor,
        /// creditor account, creditor agent or payment information makes the C-level builders leave
        /// out Cdtr, CdtrAcct, CdtrAgt or RmtInf. The debtor's Name, Account and
        /// FinancialInstitution are dereferenced unchecked at B level.
        /// </summary>
        public Payment(
            string billId,
            Debtor debtor,
            Creditor creditor,
            Account creditorAccount,
            FinancialInstitution creditorFinancialInstitution,
            Amount amount,
            PaymentInformation paymentInformation,
            Tools.SwiftString1To35 endToEndIdentification,
            ChargeBearer? chargeBearer,
            Tools.Date requestedExecutionDate,
            PaymentPurpose? paymentPurpose,
            DebitAdvice? debitAdvice)
        {
            ExceptionThrower.ThrowIfNull(debtor, "debtor");
            ExceptionThrower.ThrowIfNull(amount, "amount");
            ExceptionThrower.ThrowIfNull(endToEndIdentification, "endToEndIdentification");

            this.billId = billId;
            this.debtor = debtor;
            this.creditor = creditor;
            this.creditorAccount = creditorAccount;
            this.creditorFinancialInstitution = creditorFinancialInstitution;
            this.amount = amount;
            this.paymentInformation = paymentInformation;
            this.endToEndIdentification = endToEndIdentification;
            this.chargeBearer = chargeBearer;
            this.requestedExecutionDate = requestedExecutionDate;
            this.paymentPurpose = paymentPurpose;
            this.debitAdvice = debitAdvice;
        }

        #endregion

        #region Public Properties

        public string BillId
        {
            get { return this.billId; }
        }

        public Debtor Debtor
        {
            get { return this.debtor; }
        }

        public Creditor Creditor
        {
            get { return this.creditor; }
        }

        public Account CreditorAccount
        {
            get { return this.creditorAccount; }
        }

        public FinancialInstitution CreditorFinancialInstitution
        {
            get { return this.creditorFinancialInstitution; }
        }

        public Amount Amount
        {
            get { return this.amount; }
        }

        public PaymentInformation PaymentInformation
        {
            get { return this.paymentInformation; }
        }

        public Tools.SwiftString1To35 EndToEndIdentification
        {
            get { return this.endToEndIdentification; }
        }

        public ChargeBearer? ChargeBearer
        {
            get { return this.chargeBearer; }
        }

        public Tools.Date RequestedExecutionDate
        {
            get { return this.requestedExecutionDate; }
        }

        public PaymentPurpose? PaymentPurpose
        {
            get { return this.paymentPurpose; }
        }

        public DebitAdvice? DebitAdvice
        {
            get { return this.debitAdvice; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Its result becomes the PmtMtd text at B level; PostalIsPayment and SepaPayment both
        /// return TRF.
        /// </summary>
        public abstract PaymentMethod GetPaymentMethod();

        /// <summary>
        /// A null isSalary counts as non-salary. The batch booking written into BtchBookg and the
        /// debit-advice string both come from EvaluateBatchBookingAndDebitAdvice. That string is
        /// passed as the override, so it takes precedence over the DebitAdvice property.
        /// </summary>
        public XElement BuildXmlForBLevel(
            Tools.SwiftString1To35 paymentInformationIdentification,
            bool batchBooking,
            bool? isSalary = null)
        {
            var finalBatchBooking = false;
            var finalDebitAdvice  = "";

            Payment.EvaluateBatchBookingAndDebitAdvice (isSalary ?? false, out finalBatchBooking, out finalDebitAdvice);

            // Null children stand for absent optional elements and are dropped before PmtInf is
            // built.
            var children = this.GetXElementsForBLevelChildren(paymentInformationIdentification, finalBatchBooking, finalDebitAdvice).Where(xml => xml != null);

            return Tools.XmlPain001.GetXElement("PmtInf", children);
        }

        /// <summary>
        /// Resolves both values in layers: first the built-in defaults, then the Sal* or Fac* app
        /// settings, then the current-user registry values where they exist as strings. For
        /// example, with salary false, FacBatchBooking "true" and a registry PainDebitAdvice of
        /// "nia", the result is batch booking true with advice "NIA". Any exception is swallowed.
        /// Nothing is assigned to the outputs between the defaults and the switch, so a failure
        /// while reading config or the registry leaves the defaults.
        /// </summary>
        public static void EvaluateBatchBookingAndDebitAdvice(bool salary, out bool finalBatchBooking, out string finalDebitAdvice)
        {
            // Defaults: salary gives batch booking true with advice "CND"; otherwise batch booking
            // is false with advice "SIA".
            finalBatchBooking = salary;
            finalDebitAdvice  = salary ? "CND" : "SIA";
            try
            {
                string batchBooking = Configuration::ConfigurationManager.AppSettings[salary ? "SalBatchBooking" : "FacBatchBooking"];
                string debitAdvice  = Configuration::ConfigurationManager.AppSettings[salary ? "SalDebitAdvice"  : "FacDebitAdvice"];

                // The registry path depends on the salary flag, just like the app-setting keys
                // above.
                string key = salary ? @"Software\Quanotra\Crésus-salaires-8\Settings" : @"Software\Quanotra\Crésus Facturation\Settings";

                var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
                if (regKey != null)
                {
                    // The "as string" cast makes a non-string registry value count as absent, so
                    // the app-setting value stays.
                    batchBooking = regKey.GetValue("PainBatchBooking") as string ?? batchBooking;
                    debitAdvice  = regKey.GetValue("PainDebitAdvice")  as string ?? debitAdvice;
                }

                // Null becomes empty, and upper-casing makes the match below case-insensitive.
                batchBooking = (batchBooking ?? "").ToUpperInvariant();
                debitAdvice  = (debitAdvice  ?? "").ToUpperInvariant();

                // Only "TRUE" or "FALSE" change the flag; any other text, including empty, keeps
                // the default.
                switch (batchBooking)
                {
                    case "TRUE" :
                        finalBatchBooking = true;
                        break;

                    case "FALSE" :
                        finalBatchBooking = false;
                        break;
                }

                // An empty result keeps the default advice; any other text is used as given,
                // upper-cased.
                if (!string.IsNullOrEmpty(debitAdvice))
                {
                    finalDebitAdvice = debitAdvice;
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>B: Payment Information</summary>
        private IEnumerable<XElement> GetXElementsForBLevelChildren(
            Tools.SwiftString1To35 paymentInformationIdentification,
            bool batchBooking,
            string debitAdviceOverridingValue)
        {
            // The order of these yields fixes the child order inside PmtInf. Payment type
            // information and charge bearer may yield null, and BuildXmlForBLevel drops those.
            yield return Payment.GetXElementForBLevelPaymentInformationIdentification(paymentInformationIdentification);
            yield return this.GetXElementForBLevelPaymentMethod();
            yield return Payment.GetXElementForBLevelBatchBooking(batchBooking);
            yield return this.GetXElementForBLevelPaymentTypeInformation();
            yield return this.GetXElementForBLevelRequestedExecutionDate();
            yield return this.GetXElementForBLevelDebtor();
            yield return this.GetXElementForBLevelDebtorAccount(debitAdviceOverridingValue);
            yield return this.GetXElementForBLevelDebtorAgent();
            yield return this.GetXElementForBLevelChargeBearer();
        }

        private static XElement GetXElementForBLevelPaymentInformationIdentification(Tools.SwiftString1To35 paymentInformationIdentification)
        {
            return Tools.XmlPain001.GetXElement("PmtInfId", paymentInformationIdentification.Value);
        }

        private XElement GetXElementForBLevelPaymentMethod()
        {
            return Tools.XmlPain001.GetXElement("PmtMtd", Tools.TextFormater.GetText(this.GetPaymentMethod()));
        }

        private static XElement GetXElementForBLevelBatchBooking(bool batchBooking)
        {
            return Tools.XmlPain001.GetXElement("BtchBookg", Tools.TextFormater.GetText(batchBooking));
        }

        /// <summary>
        /// PmtTpInf appears only if at least one of SvcLvl, LclInstrm or CtgyPurp exists. For
        /// example, a SepaPayment without a purpose gives PmtTpInf/SvcLvl/Cd "SEPA" only.
        /// </summary>
        private XElement GetXElementForBLevelPaymentTypeInformation()
        {
            var children = new List<XElement>()
            {
                this.GetXElementForBLevelServiceLevel(),
                this.GetXElementForBLevelLocalInstrument(),
                this.GetXElementForBLevelCategoryPurpose()
            };
            children = children.Where(xml => xml != null).ToList();

            if (children.Any())
            {
                return Tools.XmlPain001.GetXElement("PmtTpInf", children);
            }
            return null;
        }

        private XElement GetXElementForBLevelServiceLevel()
        {
            var service = this.GetDataForBLevelServiceLevel();

            if (service != null)
            {
                return Tools.XmlPain001.GetXElement("SvcLvl",
                    Tools.XmlPain001.GetXElement("Cd", service));
            }
            return null;
        }

        /// <summary>
        /// Hook for the service-level code, where null means no SvcLvl; SepaPayment returns "SEPA".
        /// </summary>
        public virtual string GetDataForBLevelServiceLevel()
        {
            return null;
        }
        
        private XElement GetXElementForBLevelLocalInstrument()
        {
            var instrument = this.GetDataForBLevelLocalInstrument();

            // The code "CPP" goes in Cd and any other code in Prtry. For example,
            // PostalIsPayment's "CH02" yields LclInstrm/Prtry "CH02". For a null instrument the
            // indicator is computed but not used.
            string codeIndicator = (instrument == "CPP") ? "Cd" : "Prtry";

            if (instrument != null)
            {
                return Tools.XmlPain001.GetXElement("LclInstrm",
                    Tools.XmlPain001.GetXElement(codeIndicator, instrument));
            }
            return null;
        }

        /// <summary>
        /// Hook for the B-level local-instrument code, where null means no LclInstrm;
        /// PostalIsPayment returns "CH02".
        /// </summary>
        public virtual string GetDataForBLevelLocalInstrument()
        {
            return null;
        }

        private XElement GetXElementForBLevelCategoryPurpose()
        {
            if (this.PaymentPurpose.HasValue)
            {
                return Tools.XmlPain001.GetXElement("CtgyPurp",
                    Tools.XmlPain001.GetXElement("Cd",
                        Tools.TextFormater.GetText(this.PaymentPurpose.Value)));
            }
            return null;

        }

        private XElement GetXElementForBLevelRequestedExecutionDate()
        {
            return Tools.XmlPain001.GetXElement("ReqdExctnDt", Tools.TextFormater.GetText(this.RequestedExecutionDate, false));
        }

        private XElement GetXElementForBLevelDebtor()
        {
            // The debtor is known to be non-null from the constructor, but its Name is
            // dereferenced without a check.
            return Tools.XmlPain001.GetXElement("Dbtr", Tools.XmlPain001.GetXElement("Nm", this.Debtor.Name.Value));
        }

        /// <summary>
        /// DbtrAcct is always emitted. It holds the debtor account element, followed by Tp/Prtry
        /// only when a debit-advice value resolves.
        /// </summary>
        private XElement GetXElementForBLevelDebtorAccount(string debitAdviceOverridingValue)
        {
            var children = new List<XElement>()
            {
                this.GetXElementForBLevelAccountNumber(),
                this.GetXElementForBLevelDebitAdvice(debitAdviceOverridingValue)
            };
            children = children.Where(xml => xml != null).ToList();

            return Tools.XmlPain001.GetXElement("DbtrAcct", children);
        }

        private XElement GetXElementForBLevelAccountNumber()
        {
            return this.Debtor.Account.BuildXmlForAccount();
        }

        private XElement GetXElementForBLevelDebitAdvice(string debitAdviceOverridingValue)
        {
            var debitAdvice = this.GetDataForDebitAdvice(debitAdviceOverridingValue);

            if (debitAdvice != null)
            {
                return Tools.XmlPain001.GetXElement("Tp", Tools.XmlPain001.GetXElement("Prtry", debitAdvice));
            }
            return null;
        }

        /// <summary>
        /// Precedence: a non-null override comes first, then the DebitAdvice property formatted as
        /// text, and otherwise null, which leaves Tp out.
        /// </summary>
        private string GetDataForDebitAdvice(string debitAdviceOverridingValue)
        {
            if (debitAdviceOverridingValue != null)
            {
                return debitAdviceOverridingValue;
            }
            if (this.DebitAdvice.HasValue)
            {
                return Tools.TextFormater.GetText(this.DebitAdvice.Value);
            }
            return null;
        }

        /// <summary>
        /// DbtrAgt is always emitted, from the debtor's financial institution.
        /// </summary>
        private XElement GetXElementForBLevelDebtorAgent()
        {
            return Tools.XmlPain001.GetXElement("DbtrAgt", this.Debtor.FinancialInstitution.BuildXmlForFinancialInstitution());
        }

        /// <summary>
        /// SepaPayment always passes Slev, so ChrgBr appears for it; PostalIsPayment passes null,
        /// so ChrgBr is left out.
        /// </summary>
        private XElement GetXElementForBLevelChargeBearer()
        {
            if (this.ChargeBearer.HasValue)
            {
                return Tools.XmlPain001.GetXElement("ChrgBr", Tools.TextFormater.GetText(this.ChargeBearer.Value));
            }
            return null;
        }

        /// <summary>C: Single Transaction</summary>
        public XElement BuildXmlForCLevel(Tools.SwiftString1To35 instructionIdentification)
        {
            // Null children are filtered here too, so every optional C-level element that is
            // absent disappears from CdtTrfTxInf.
            return Tools.XmlPain001.GetXElement("CdtTrfTxInf", this.GetXElementsForCLevelChildren(instructionIdentification).Where(xml => xml != null));
        }


        private IEnumerable<XElement> GetXElementsForCLevelChildren(Tools.SwiftString1To35 instructionIdentification)
        {
            // The order of these yields fixes the child order inside CdtTrfTxInf.
            yield return this.GetXElementForCLevelPaymentIdentification(instructionIdentification);
            yield return this.GetXElementForCLevelPaymentTypeInformation();
            yield return this.GetXElementForCLevelAmount();
            yield return this.GetXElementForCLevelCreditorAgent();
            yield return this.GetXElementForCLevelCreditor();
            yield return this.GetXElementForCLevelCreditorAccount();
            yield return this.GetXElementForCLevelPurpose();
            yield return this.GetXElementForCLevelRemittanceInformation();
        }


        /// <summary>
        /// InstrId comes from the caller for each transaction; EndToEndId comes from the value the
        /// constructor checked for null.
        /// </summary>
        private XElement GetXElementForCLevelPaymentIdentification(Tools.SwiftString1To35 instructionIdentification)
        {
            return Tools.XmlPain001.GetXElement
                (
                    "PmtId",
                    Tools.XmlPain001.GetXElement("InstrId", instructionIdentification.Value),
                    Tools.XmlPain001.GetXElement("EndToEndId", this.EndToEndIdentification.Value)
                );
        }

        /// <summary>
        /// C-level PmtTpInf appears only when GetDataForCLevelLocalInstrument returns a code;
        /// neither PostalIsPayment nor SepaPayment overrides that hook.
        /// </summary>
        private XElement GetXElementForCLevelPaymentTypeInformation()
        {
            var localInstrument = this.GetXElementForCLevelLocalInstrument();

            if (localInstrument != null)
            {
                return Tools.XmlPain001.GetXElement("PmtTpInf", localInstrument);
            }
            return null;
        }

        private XElement GetXElementForCLevelLocalInstrument()
        {
            var localInstrument = this.GetDataForCLevelLocalInstrument();

            if (localInstrument != null)
            {
                // Unlike at B level, the C-level local instrument is always written as Prtry.
                return Tools.XmlPain001.GetXElement("LclInstrm", Tools.XmlPain001.GetXElement("Prtry", localInstrument));
            }
            return null;
        }

        /// <summary>
        /// Hook for a transaction-level local-instrument code, where null means none.
        /// </summary>
        public virtual string GetDataForCLevelLocalInstrument()
        {
            return null;
        }

        private XElement GetXElementForCLevelAmount()
        {
            return this.Amount.BuildXmlForAmount();
        }

        private XElement GetXElementForCLevelCreditorAgent()
        {
            // PostalIsPayment passes a null creditor agent, so its transactions have no CdtrAgt.
            return this.CreditorFinancialInstitution == null
                ? null
                : Tools.XmlPain001.GetXElement("CdtrAgt", this.CreditorFinancialInstitution.BuildXmlForFinancialInstitution());
        }

        private XElement GetXElementForCLevelCreditor()
        {
            return this.Creditor == null ? null : this.Creditor.BuildXmlForCreditor();
        }

        private XElement GetXElementForCLevelCreditorAccount()
        {
            return this.CreditorAccount == null
                ? null
                : Tools.XmlPain001.GetXElement("CdtrAcct", this.CreditorAccount.BuildXmlForAccount());
        }

        private XElement GetXElementForCLevelPurpose()
        {
            if (this.PaymentPurpose.HasValue)
            {
                return Tools.XmlPain001.GetXElement("Purp",
                    Tools.XmlPain001.GetXElement("Cd",
                        Tools.TextFormater.GetText(this.PaymentPurpose.Value)));
            }
            return null;
        }
        
        private XElement GetXElementForCLevelRemittanceInformation()
        {
            // The creditor name is passed as additional information through a RestrictedString
            // cast, or null when there is no creditor. Each subclass of PaymentInformation decides
            // whether to use it; IsrReferenceNumber ignores it.
            return this.PaymentInformation == null ? null : this.PaymentInformation.BuildXmlForCommunication(this.Creditor == null ? null : (string) (Tools.RestrictedString) this.Creditor.Name);
        }

    }

}
