namespace Quanotra.Brirelio.Proxies {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="AHV-AVS-SalaryType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AHVAVSSalaryType {
        
        private TimePeriodType accountingTimeField;
        
        private decimal aHVAVSIncomeField;
        
        private decimal aHVAVSOpenField;
        
        private bool aHVAVSOpenFieldSpecified;
        
        private decimal aLVACIncomeField;
        
        private decimal aLVZACSIncomeField;
        
        private bool aLVZACSIncomeFieldSpecified;
        
        private decimal aLVACOpenField;
        
        private bool aLVACOpenFieldSpecified;
        
        private string institutionIDRefField;

        public TimePeriodType AccountingTime {
            get {
                return this.accountingTimeField;
            }
            set {
                this.accountingTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AHV-AVS-Income")]
        public decimal AHVAVSIncome {
            get {
                return this.aHVAVSIncomeField;
            }
            set {
                this.aHVAVSIncomeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AHV-AVS-Open")]
        public decimal AHVAVSOpen {
            get {
                return this.aHVAVSOpenField;
            }
            set {
                this.aHVAVSOpenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AHVAVSOpenSpecified {
            get {
                return this.aHVAVSOpenFieldSpecified;
            }
            set {
                this.aHVAVSOpenFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ALV-AC-Income")]
        public decimal ALVACIncome {
            get {
                return this.aLVACIncomeField;
            }
            set {
                this.aLVACIncomeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ALVZ-ACS-Income")]
        public decimal ALVZACSIncome {
            get {
                return this.aLVZACSIncomeField;
            }
            set {
                this.aLVZACSIncomeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ALVZACSIncomeSpecified {
            get {
                return this.aLVZACSIncomeFieldSpecified;
            }
            set {
                this.aLVZACSIncomeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ALV-AC-Open")]
        public decimal ALVACOpen {
            get {
                return this.aLVACOpenField;
            }
            set {
                this.aLVACOpenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ALVACOpenSpecified {
            get {
                return this.aLVACOpenFieldSpecified;
            }
            set {
                this.aLVACOpenFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string institutionIDRef {
            get {
                return this.institutionIDRefField;
            }
            set {
                this.institutionIDRefField = value;
            }
        }
    }
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class WorkingTimeType {
            
		private object itemField;

		[System.Xml.Serialization.XmlElementAttribute("WeeklyHours", typeof(decimal))]
		[System.Xml.Serialization.XmlElementAttribute("WeeklyLessons", typeof(string), DataType="integer")]
		public object Item {
			get {
				return this.itemField;
			}
			set {
				this.itemField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class WorkType {
            
		private WorkingTimeType workingTimeField;
		
		private string activityRateField;
		
		private string yearsOfServiceField;
		
		private System.DateTime withdrawalDateField;
		
		private bool withdrawalDateFieldSpecified;
		
		private CantonType workplaceCantonField;
		
		private EmptyType1 agriculturalEmployeeField;
		
		private EmptyType1 apprenticeField;

		public WorkingTimeType WorkingTime {
			get {
				return this.workingTimeField;
			}
			set {
				this.workingTimeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
		public string ActivityRate {
			get {
				return this.activityRateField;
			}
			set {
				this.activityRateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
		public string YearsOfService {
			get {
				return this.yearsOfServiceField;
			}
			set {
				this.yearsOfServiceField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="date")]
		public System.DateTime WithdrawalDate {
			get {
				return this.withdrawalDateField;
			}
			set {
				this.withdrawalDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WithdrawalDateSpecified {
			get {
				return this.withdrawalDateFieldSpecified;
			}
			set {
				this.withdrawalDateFieldSpecified = value;
			}
		}
		
		public CantonType WorkplaceCanton {
			get {
				return this.workplaceCantonField;
			}
			set {
				this.workplaceCantonField = value;
			}
		}
		
		public EmptyType1 AgriculturalEmployee {
			get {
				return this.agriculturalEmployeeField;
			}
			set {
				this.agriculturalEmployeeField = value;
			}
		}
		
		public EmptyType1 Apprentice {
			get {
				return this.apprenticeField;
			}
			set {
				this.apprenticeField = value;
			}
		}
	}

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="SV-AS-AHV-AVS-NumberType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class SVASAHVAVSNumberType {
        
        private string sVASNumberField;
        
        private string aHVAVSNumberField;

        [System.Xml.Serialization.XmlElementAttribute("SV-AS-Number", DataType="NMTOKEN")]
        public string SVASNumber {
            get {
                return this.sVASNumberField;
            }
            set {
                this.sVASNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AHV-AVS-Number", DataType="NMTOKEN")]
        public string AHVAVSNumber {
            get {
                return this.aHVAVSNumberField;
            }
            set {
                this.aHVAVSNumberField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="Social-InsuranceIdentificationType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SocialInsuranceIdentificationType {
        
        private object itemField;

        private ItemChoiceType itemElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("SV-AS-Number", typeof(string), DataType="NMTOKEN")]
        [System.Xml.Serialization.XmlElementAttribute("unknown", typeof(EmptyType1))]
        [System.Xml.Serialization.XmlElementAttribute("SV-AS-AHV-AVS-Number", typeof(SVASAHVAVSNumberType))]
        [System.Xml.Serialization.XmlElementAttribute("AHV-AVS-Number", typeof(string), DataType="NMTOKEN")]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
    }

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ParticularsType {
            
		private SocialInsuranceIdentificationType socialInsuranceIdentificationField;
		
		private string employeeNumberField;
		
		private string lastnameField;
		
		private string firstnameField;
		
		private SexType sexField;
		
		private System.DateTime dateOfBirthField;
		
		private string nationalityField;
		
		private CivilStatusType civilStatusField;
		
		private bool singleParentField;
		
		private bool singleParentFieldSpecified;
		
		private AddressType addressField;
		
		private CantonType residenceCantonField;
		
		private ResidenceCategoryType residenceCategoryField;
		
		private bool residenceCategoryFieldSpecified;
		
		private DegreeOfRelationshipType degreeOfRelationshipField;
		
		private bool degreeOfRelationshipFieldSpecified;

		[System.Xml.Serialization.XmlElementAttribute("Social-InsuranceIdentification")]
		public SocialInsuranceIdentificationType SocialInsuranceIdentification {
			get {
				return this.socialInsuranceIdentificationField;
			}
			set {
				this.socialInsuranceIdentificationField = value;
			}
		}
		
		public string EmployeeNumber {
			get {
				return this.employeeNumberField;
			}
			set {
				this.employeeNumberField = value;
			}
		}
		
		public string Lastname {
			get {
				return this.lastnameField;
			}
			set {
				this.lastnameField = value;
			}
		}
		
		public string Firstname {
			get {
				return this.firstnameField;
			}
			set {
				this.firstnameField = value;
			}
		}
		
		public SexType Sex {
			get {
				return this.sexField;
			}
			set {
				this.sexField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="date")]
		public System.DateTime DateOfBirth {
			get {
				return this.dateOfBirthField;
			}
			set {
				this.dateOfBirthField = value;
			}
		}
		
		public string Nationality {
			get {
				return this.nationalityField;
			}
			set {
				this.nationalityField = value;
			}
		}
		
		public CivilStatusType CivilStatus {
			get {
				return this.civilStatusField;
			}
			set {
				this.civilStatusField = value;
			}
		}
		
		public bool SingleParent {
			get {
				return this.singleParentField;
			}
			set {
				this.singleParentField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SingleParentSpecified {
			get {
				return this.singleParentFieldSpecified;
			}
			set {
				this.singleParentFieldSpecified = value;
			}
		}
		
		public AddressType Address {
			get {
				return this.addressField;
			}
			set {
				this.addressField = value;
			}
		}
		
		public CantonType ResidenceCanton {
			get {
				return this.residenceCantonField;
			}
			set {
				this.residenceCantonField = value;
			}
		}
		
		public ResidenceCategoryType ResidenceCategory {
			get {
				return this.residenceCategoryField;
			}
			set {
				this.residenceCategoryField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ResidenceCategorySpecified {
			get {
				return this.residenceCategoryFieldSpecified;
			}
			set {
				this.residenceCategoryFieldSpecified = value;
			}
		}
		
		public DegreeOfRelationshipType DegreeOfRelationship {
			get {
				return this.degreeOfRelationshipField;
			}
			set {
				this.degreeOfRelationshipField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DegreeOfRelationshipSpecified {
			get {
				return this.degreeOfRelationshipFieldSpecified;
			}
			set {
				this.degreeOfRelationshipFieldSpecified = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public class AddressType {
            
		private string complementaryLineField;
		
		private string streetField;
		
		private string postboxField;
		
		private string localityField;
		
		private string zIPCodeField;
		
		private string cityField;
		
		private string countryField;

		public string ComplementaryLine {
			get {
				return this.complementaryLineField;
			}
			set {
				this.complementaryLineField = value;
			}
		}
		
		public string Street {
			get {
				return this.streetField;
			}
			set {
				this.streetField = value;
			}
		}
		
		public string Postbox {
			get {
				return this.postboxField;
			}
			set {
				this.postboxField = value;
			}
		}
		
		public string Locality {
			get {
				return this.localityField;
			}
			set {
				this.localityField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("ZIP-Code")]
		public string ZIPCode {
			get {
				return this.zIPCodeField;
			}
			set {
				this.zIPCodeField = value;
			}
		}
		
		public string City {
			get {
				return this.cityField;
			}
			set {
				this.cityField = value;
			}
		}
		
		public string Country {
			get {
				return this.countryField;
			}
			set {
				this.countryField = value;
			}
		}
	}
}
