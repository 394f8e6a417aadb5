/*
 * Describes a bank by any mix of BIC, clearing member id, name and address, and writes the parts
 * that are set into one FinInstnId element. Subclasses choose a constructor: one takes only a BIC
 * and requires it, while the other accepts every part and checks none. Each absent part is passed
 * as null in place of its element.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Bank written as FinInstnId: BIC, clearing member id, name and address, each when given.
    /// </summary>
    public abstract class FinancialInstitution
    {
        /// <summary>
        /// The chained constructor runs first and stores the fields; only then does the body reject
        /// a null bic with ArgumentNullException.
        /// </summary>
        protected FinancialInstitution(Bic bic)
            : this(null, null, null, null, bic)
        {
            ExceptionThrower.ThrowIfNull(bic, "bic");
        }

        /// <summary>
        /// Any argument may be null here; nothing is validated.
        /// </summary>
        protected FinancialInstitution(ExtendedSwiftString1To70 name, Address address, BankCodeType bankCodeType, ExtendedSwiftString1To35 bankCode, Bic bic)
        {
            this.name = name;
            this.address = address;
            this.bankCodeType = bankCodeType;
            this.bankCode = bankCode;
            this.bic = bic;
        }

        public ExtendedSwiftString1To70 Name
        {
            get
            {
                return this.name;
            }
        }

        public Address Address
        {
            get
            {
                return this.address;
            }
        }

        public BankCodeType BankCodeType
        {
            get
            {
                return this.bankCodeType;
            }
        }

        public ExtendedSwiftString1To35 BankCode
        {
            get
            {
                return this.bankCode;
            }
        }

        public Bic Bic
        {
            get
            {
                return this.bic;
            }
        }

        public XElement BuildXmlForFinancialInstitution()
        {
            // ClrSysMmbId appears only when BankCode is set, and ClrSysId inside it only when
            // BankCodeType is also set. A BankCodeType without a BankCode is dropped. For example,
            // a BankCode with no type yields a ClrSysMmbId holding just MmbId.
            return XmlPain001.GetXElement
            (
                "FinInstnId",
                this.Bic == null ? null : XmlPain001.GetXElement("BIC", this.Bic.Value),
                this.BankCode == null ? null : XmlPain001.GetXElement
                (
                    "ClrSysMmbId",
                    this.BankCodeType == null ? null : XmlPain001.GetXElement("ClrSysId", XmlPain001.GetXElement("Cd", this.BankCodeType.Code.Value)),
                    XmlPain001.GetXElement("MmbId", this.BankCode.Value)
                ),
                this.Name == null ? null : XmlPain001.GetXElement("Nm", this.Name.Value),
                this.Address?.BuildXmlForAddress()
            );
        }

        private readonly ExtendedSwiftString1To70 name;
        private readonly Address address;
        private readonly BankCodeType bankCodeType;
        private readonly ExtendedSwiftString1To35 bankCode;
        private readonly Bic bic;
    }
}
