namespace Quanotra.Banking.Business.Implementation.Resources.Camt052.V4 {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class OrganisationIdentification8 {
        
        private string anyBICField;

        private GenericOrganisationIdentification1[] othrField;

        public string AnyBIC {
            get { return this.anyBICField; }
            set { this.anyBICField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute("Othr")]
        public GenericOrganisationIdentification1[] Othr {
            get { return this.othrField; }
            set { this.othrField = value; }
        }
    }
}
