namespace Quanotra.Brirelio.Proxies
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	[System.Xml.Serialization.XmlRootAttribute("RequestContext", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer", IsNullable=false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public class RequestContextType {
		
		private UserAgentType userAgentField;
		
		private CompanyNameType companyNameField;
		
		private System.DateTime transmissionDateField;
		
		private string requestIDField;
		
		private LanguageCodeType languageCodeField;
		
		private EmptyType testCaseField;
		
		private string monitoringIDField;
		
		public UserAgentType UserAgent {
			get {
				return this.userAgentField;
			}
			set {
				this.userAgentField = value;
			}
		}
		
		public CompanyNameType CompanyName {
			get {
				return this.companyNameField;
			}
			set {
				this.companyNameField = value;
			}
		}
		
		public System.DateTime TransmissionDate {
			get {
				return this.transmissionDateField;
			}
			set {
				this.transmissionDateField = value;
			}
		}
		
		public string RequestID {
			get {
				return this.requestIDField;
			}
			set {
				this.requestIDField = value;
			}
		}
		
		public LanguageCodeType LanguageCode {
			get {
				return this.languageCodeField;
			}
			set {
				this.languageCodeField = value;
			}
		}
		
		public EmptyType TestCase {
			get {
				return this.testCaseField;
			}
			set {
				this.testCaseField = value;
			}
		}
		
		public string MonitoringID {
			get {
				return this.monitoringIDField;
			}
			set {
				this.monitoringIDField = value;
			}
		}
	}
}
