/*
 * Payee of a transfer: a required name and an optional postal address, written together as one
 * Cdtr element.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Payee, written as Cdtr with its name and, when given, its address.
    /// </summary>
    public class Creditor
    {
        /// <summary>
        /// Only name is checked; address may be left null.
        /// </summary>
        public Creditor(ExtendedSwiftString1To70 name, Address address = null)
        {
            ExceptionThrower.ThrowIfNull(name, "name");

            this.name = name;
            this.address = address;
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

        public XElement BuildXmlForCreditor()
        {
            // Nm always comes first. With no address the ?. operator passes null where PstlAdr
            // would go, so only the name is written.
            return XmlPain001.GetXElement("Cdtr", XmlPain001.GetXElement("Nm", this.Name.Value), this.Address?.BuildXmlForAddress());
        }

        private readonly ExtendedSwiftString1To70 name;
        private readonly Address address;
    }
}
