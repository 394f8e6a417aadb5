namespace Quanotra.Brirelio.Proxies
{
    using System;
    using System.Diagnostics;
    using System.CodeDom.Compiler;

    using System.Xml.Serialization;
    using System.ComponentModel;

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class SalaryTotalsType {
        
        private AHVAVSTotalsType[] aHVAVSField;
        
        private UVGLAATotalsType[] uVGLAAField;
        
        private UVGZLAACTotalsType[] uVGZLAACField;
        
        private KTGAMCTotalsType[] kTGAMCField;
        
        private FAKCAFFLGLFATotalsType fAKCAFFLGLFAField;
        
        [XmlElementAttribute("AHV-AVS-Totals")]
        public AHVAVSTotalsType[] AHVAVSTotals {
            get {
                return this.aHVAVSField;
            }
            set {
                this.aHVAVSField = value;
            }
        }
        
        [XmlElementAttribute("UVG-LAA-Totals")]
        public UVGLAATotalsType[] UVGLAATotals {
            get {
                return this.uVGLAAField;
            }
            set {
                this.uVGLAAField = value;
            }
        }
        
        [XmlElementAttribute("UVGZ-LAAC-Totals")]
        public UVGZLAACTotalsType[] UVGZLAACTotals {
            get {
                return this.uVGZLAACField;
            }
            set {
                this.uVGZLAACField = value;
            }
        }
        
        [XmlElementAttribute("KTG-AMC-Totals")]
        public KTGAMCTotalsType[] KTGAMCTotals {
            get {
                return this.kTGAMCField;
            }
            set {
                this.kTGAMCField = value;
            }
        }
        
        [XmlElementAttribute("FAK-CAF-FLG-LFA-Totals")]
        public FAKCAFFLGLFATotalsType FAKCAFFLGLFATotals {
            get {
                return this.fAKCAFFLGLFAField;
            }
            set {
                this.fAKCAFFLGLFAField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="FAK-CAF-CustomerIdentificationType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class FAKCAFCustomerIdentificationType {
        
        private string fAKCAFBranchNumberField;
        
        private string fAKCAFCustomerNumberField;
        
        private string fAKCAFSubNumberField;
        
        private NoteType noteField;
        
        private string institutionIDField;
        
        [XmlElementAttribute("FAK-CAF-BranchNumber")]
        public string FAKCAFBranchNumber {
            get {
                return this.fAKCAFBranchNumberField;
            }
            set {
                this.fAKCAFBranchNumberField = value;
            }
        }
        
        [XmlElementAttribute("FAK-CAF-CustomerNumber")]
        public string FAKCAFCustomerNumber {
            get {
                return this.fAKCAFCustomerNumberField;
            }
            set {
                this.fAKCAFCustomerNumberField = value;
            }
        }
        
        [XmlElementAttribute("FAK-CAF-SubNumber", DataType="NMTOKEN")]
        public string FAKCAFSubNumber {
            get {
                return this.fAKCAFSubNumberField;
            }
            set {
                this.fAKCAFSubNumberField = value;
            }
        }
        
        public NoteType Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string institutionID {
            get {
                return this.institutionIDField;
            }
            set {
                this.institutionIDField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class NoteType {
        
        private EmptyType1 incompleteSalaryDeclarationField;
        
        private string commentsField;
        
        public EmptyType1 IncompleteSalaryDeclaration {
            get {
                return this.incompleteSalaryDeclarationField;
            }
            set {
                this.incompleteSalaryDeclarationField = value;
            }
        }
        
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="EmptyType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class EmptyType1 {
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class GenericCustomerIdentificationMultiType {
        
        private string insuranceIDField;
        
        private string insuranceCompanyNameField;
        
        private string customerIdentityField;
        
        private string contractIdentityField;
        
        private NoteType noteField;
        
        private string institutionIDField;
        
        public string InsuranceID {
            get {
                return this.insuranceIDField;
            }
            set {
                this.insuranceIDField = value;
            }
        }
        
        public string InsuranceCompanyName {
            get {
                return this.insuranceCompanyNameField;
            }
            set {
                this.insuranceCompanyNameField = value;
            }
        }
        
        public string CustomerIdentity {
            get {
                return this.customerIdentityField;
            }
            set {
                this.customerIdentityField = value;
            }
        }
        
        public string ContractIdentity {
            get {
                return this.contractIdentityField;
            }
            set {
                this.contractIdentityField = value;
            }
        }
        
        public NoteType Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string institutionID {
            get {
                return this.institutionIDField;
            }
            set {
                this.institutionIDField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class SuvaCustomerIdentityType {
        
        private string suvaCustomerNumberField;
        
        private string suvaSubNumberField;
        
        private NoteType noteField;
        
        private string institutionIDField;
        
        [XmlElementAttribute(DataType="NMTOKEN")]
        public string SuvaCustomerNumber {
            get {
                return this.suvaCustomerNumberField;
            }
            set {
                this.suvaCustomerNumberField = value;
            }
        }
        
        [XmlElementAttribute(DataType="NMTOKEN")]
        public string SuvaSubNumber {
            get {
                return this.suvaSubNumberField;
            }
            set {
                this.suvaSubNumberField = value;
            }
        }
        
        public NoteType Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string institutionID {
            get {
                return this.institutionIDField;
            }
            set {
                this.institutionIDField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="UVG-LAA-CustomerIdentificationType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class UVGLAACustomerIdentificationType {
        
        private SuvaCustomerIdentityType suvaField;
        
        private GenericCustomerIdentificationMultiType[] otherField;
        
        public SuvaCustomerIdentityType Suva {
            get {
                return this.suvaField;
            }
            set {
                this.suvaField = value;
            }
        }
        
        [XmlElementAttribute("Other")]
        public GenericCustomerIdentificationMultiType[] Other {
            get {
                return this.otherField;
            }
            set {
                this.otherField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="AHV-AVS-CustomerIdentificationType", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class AHVAVSCustomerIdentificationType {
        
        private string aKCCBranchNumberField;
        
        private string aKCCCustomerNumberField;
        
        private string aKCCSubNumberField;
        
        private NoteType noteField;
        
        private string institutionIDField;
        
        [XmlElementAttribute("AK-CC-BranchNumber", DataType="NMTOKEN")]
        public string AKCCBranchNumber {
            get {
                return this.aKCCBranchNumberField;
            }
            set {
                this.aKCCBranchNumberField = value;
            }
        }
        
        [XmlElementAttribute("AK-CC-CustomerNumber")]
        public string AKCCCustomerNumber {
            get {
                return this.aKCCCustomerNumberField;
            }
            set {
                this.aKCCCustomerNumberField = value;
            }
        }
        
        [XmlElementAttribute("AK-CC-SubNumber", DataType="NMTOKEN")]
        public string AKCCSubNumber {
            get {
                return this.aKCCSubNumberField;
            }
            set {
                this.aKCCSubNumberField = value;
            }
        }
        
        public NoteType Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string institutionID {
            get {
                return this.institutionIDField;
            }
            set {
                this.institutionIDField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class CustomerIdentificationType {
        
        private AHVAVSCustomerIdentificationType[] aHVAVSField;
        
        private UVGLAACustomerIdentificationType uVGLAAField;
        
        private GenericCustomerIdentificationMultiType[] uVGZLAACField;
        
        private GenericCustomerIdentificationMultiType[] kTGAMCField;
        
        private GenericCustomerIdentificationMultiType[] bVGLPPField;
        
        private FAKCAFCustomerIdentificationType[] fAKCAFField;
        
        [XmlElementAttribute("AHV-AVS")]
        public AHVAVSCustomerIdentificationType[] AHVAVS {
            get {
                return this.aHVAVSField;
            }
            set {
                this.aHVAVSField = value;
            }
        }
        
        [XmlElementAttribute("UVG-LAA")]
        public UVGLAACustomerIdentificationType UVGLAA {
            get {
                return this.uVGLAAField;
            }
            set {
                this.uVGLAAField = value;
            }
        }
        
        [XmlElementAttribute("UVGZ-LAAC")]
        public GenericCustomerIdentificationMultiType[] UVGZLAAC {
            get {
                return this.uVGZLAACField;
            }
            set {
                this.uVGZLAACField = value;
            }
        }
        
        [XmlElementAttribute("KTG-AMC")]
        public GenericCustomerIdentificationMultiType[] KTGAMC {
            get {
                return this.kTGAMCField;
            }
            set {
                this.kTGAMCField = value;
            }
        }
        
        [XmlElementAttribute("BVG-LPP")]
        public GenericCustomerIdentificationMultiType[] BVGLPP {
            get {
                return this.bVGLPPField;
            }
            set {
                this.bVGLPPField = value;
            }
        }
        
        [XmlElementAttribute("FAK-CAF")]
        public FAKCAFCustomerIdentificationType[] FAKCAF {
            get {
                return this.fAKCAFField;
            }
            set {
                this.fAKCAFField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class StatisticSalaryType {
        
        private TimePeriodType periodField;
        
        private decimal totalHoursOfWorkField;
        
        private bool totalHoursOfWorkFieldSpecified;
        
        private string totalLessonsOfWorkField;
        
        private decimal grossEarningsField;
        
        private bool grossEarningsFieldSpecified;
        
        private decimal socialContributionsField;
        
        private bool socialContributionsFieldSpecified;
        
        private decimal allowancesField;
        
        private bool allowancesFieldSpecified;
        
        private decimal overtimeField;
        
        private bool overtimeFieldSpecified;
        
        private decimal earnings13thField;
        
        private bool earnings13thFieldSpecified;
        
        private decimal specialPaymentsField;
        
        private bool specialPaymentsFieldSpecified;
        
        private decimal paymentsByThirdField;
        
        private bool paymentsByThirdFieldSpecified;
        
        private decimal laborCostField;
        
        private bool laborCostFieldSpecified;
        
        private decimal extendedBenefitsField;
        
        private bool extendedBenefitsFieldSpecified;
        
        private EducationType educationField;
        
        private SkillType skillField;
        
        private PositionType positionField;
        
        private string activityField;
        
        private WageFormType wageFormField;
        
        public TimePeriodType Period {
            get {
                return this.periodField;
            }
            set {
                this.periodField = value;
            }
        }
        
        public decimal TotalHoursOfWork {
            get {
                return this.totalHoursOfWorkField;
            }
            set {
                this.totalHoursOfWorkField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool TotalHoursOfWorkSpecified {
            get {
                return this.totalHoursOfWorkFieldSpecified;
            }
            set {
                this.totalHoursOfWorkFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(DataType="integer")]
        public string TotalLessonsOfWork {
            get {
                return this.totalLessonsOfWorkField;
            }
            set {
                this.totalLessonsOfWorkField = value;
            }
        }
        
        public decimal GrossEarnings {
            get {
                return this.grossEarningsField;
            }
            set {
                this.grossEarningsField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool GrossEarningsSpecified {
            get {
                return this.grossEarningsFieldSpecified;
            }
            set {
                this.grossEarningsFieldSpecified = value;
            }
        }
        
        public decimal SocialContributions {
            get {
                return this.socialContributionsField;
            }
            set {
                this.socialContributionsField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool SocialContributionsSpecified {
            get {
                return this.socialContributionsFieldSpecified;
            }
            set {
                this.socialContributionsFieldSpecified = value;
            }
        }
        
        public decimal Allowances {
            get {
                return this.allowancesField;
            }
            set {
                this.allowancesField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool AllowancesSpecified {
            get {
                return this.allowancesFieldSpecified;
            }
            set {
                this.allowancesFieldSpecified = value;
            }
        }
        
        public decimal Overtime {
            get {
                return this.overtimeField;
            }
            set {
                this.overtimeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool OvertimeSpecified {
            get {
                return this.overtimeFieldSpecified;
            }
            set {
                this.overtimeFieldSpecified = value;
            }
        }
        
        public decimal Earnings13th {
            get {
                return this.earnings13thField;
            }
            set {
                this.earnings13thField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool Earnings13thSpecified {
            get {
                return this.earnings13thFieldSpecified;
            }
            set {
                this.earnings13thFieldSpecified = value;
            }
        }
        
        public decimal SpecialPayments {
            get {
                return this.specialPaymentsField;
            }
            set {
                this.specialPaymentsField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool SpecialPaymentsSpecified {
            get {
                return this.specialPaymentsFieldSpecified;
            }
            set {
                this.specialPaymentsFieldSpecified = value;
            }
        }
        
        public decimal PaymentsByThird {
            get {
                return this.paymentsByThirdField;
            }
            set {
                this.paymentsByThirdField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool PaymentsByThirdSpecified {
            get {
                return this.paymentsByThirdFieldSpecified;
            }
            set {
                this.paymentsByThirdFieldSpecified = value;
            }
        }
        
        public decimal LaborCost {
            get {
                return this.laborCostField;
            }
            set {
                this.laborCostField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LaborCostSpecified {
            get {
                return this.laborCostFieldSpecified;
            }
            set {
                this.laborCostFieldSpecified = value;
            }
        }
        
        public decimal ExtendedBenefits {
            get {
                return this.extendedBenefitsField;
            }
            set {
                this.extendedBenefitsField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ExtendedBenefitsSpecified {
            get {
                return this.extendedBenefitsFieldSpecified;
            }
            set {
                this.extendedBenefitsFieldSpecified = value;
            }
        }
        
        public EducationType Education {
            get {
                return this.educationField;
            }
            set {
                this.educationField = value;
            }
        }
        
        public SkillType Skill {
            get {
                return this.skillField;
            }
            set {
                this.skillField = value;
            }
        }
        
        public PositionType Position {
            get {
                return this.positionField;
            }
            set {
                this.positionField = value;
            }
        }
        
        [XmlElementAttribute(DataType="integer")]
        public string Activity {
            get {
                return this.activityField;
            }
            set {
                this.activityField = value;
            }
        }
        
        public WageFormType WageForm {
            get {
                return this.wageFormField;
            }
            set {
                this.wageFormField = value;
            }
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
    public class TimePeriodType {
        
        private System.DateTime fromField;
        
        private System.DateTime untilField;
        
        [XmlElementAttribute(DataType="date")]
        public System.DateTime from {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
            }
        }
        
        [XmlElementAttribute(DataType="date")]
        public System.DateTime until {
            get {
                return this.untilField;
            }
            set {
                this.untilField = value;
            }
        }
    }
}
