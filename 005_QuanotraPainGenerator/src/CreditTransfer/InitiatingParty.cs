/*
 * Sending party of the message plus the software that produced it. Both are fixed at construction
 * and read by BuildXmlForInitiatingParty, which the group header calls.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Sender of the file, written as InitgPty. The Swiss format adds the software in CtctDtls.
    /// </summary>
    public sealed class InitiatingParty
    {
        /// <summary>
        /// Both name and software are required, even for the euro format, which never writes the
        /// software.
        /// </summary>
        public InitiatingParty(ExtendedSwiftString1To70 name, Software software)
        {
            ExceptionThrower.ThrowIfNull(name, "name");
            ExceptionThrower.ThrowIfNull(software, "software");

            this.name = name;
            this.software = software;
        }

        public ExtendedSwiftString1To70 Name
        {
            get
            {
                return this.name;
            }
        }

        public Software Software
        {
            get
            {
                return this.software;
            }
        }

        public XElement BuildXmlForInitiatingParty(bool euroSpecifications)
        {
            // Nm is always written. When euroSpecifications is true, the CtctDtls block is
            // replaced by null; otherwise it holds the software name as Nm and its version as
            // Othr.
            return XmlPain001.GetXElement
            (
                "InitgPty",
                XmlPain001.GetXElement("Nm", this.Name.Value),
                euroSpecifications ? null : XmlPain001.GetXElement
                (
                    "CtctDtls",
                    XmlPain001.GetXElement("Nm", this.Software.Name.Value),
                    XmlPain001.GetXElement("Othr", this.Software.Version.Value)
                )
            );
        }

        private readonly ExtendedSwiftString1To70 name;
        private readonly Software software;
    }
}
