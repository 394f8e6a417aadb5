namespace Quanotra.Banking.Business.Implementation.Resources.Camt052.V4 {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class GenericOrganisationIdentification1 {
        
        private string idField;

        private OrganisationIdentificationSchemeName1Choice schmeNmField;

        private string issrField;

        public string Id {
            get { return this.idField; }
            set { this.idField = value; }
        }

        public OrganisationIdentificationSchemeName1Choice SchmeNm {
            get { return this.schmeNmField; }
            set { this.schmeNmField = value; }
        }

        public string Issr {
            get { return this.issrField; }
            set { this.issrField = value; }
        }
    }
}
