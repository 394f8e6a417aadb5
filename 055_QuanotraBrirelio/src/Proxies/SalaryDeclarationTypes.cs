/*
 * XML serialization types for the salary declaration schema that the WSE proxies take as
 * parameters and return as results. JobType, SubstitutionType and SalaryDeclarationType carry only
 * wildcard element and attribute arrays, so whatever child elements a caller puts in them are
 * written out as they stand. The other classes map plain schema fields. WorkingStateType is
 * declared with XmlInclude, so a serializer also accepts its WorkingStateMultiType subclass.
 * Request framing and working states use the container namespace; company name and person-related
 * enums use the declaration namespace.
 */
namespace Quanotra.Brirelio.Proxies
{
	using System.Xml;
	using System.Xml.Serialization;

	// ELM 2.2 (20051002) schema types that the proxies name. The three parts of a declaration that the
	// client only forwards keep their elements as they were built and validated by the script.

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class JobType
	{
		/// <summary>
		/// XmlAnyElement collects every child element that has no mapped member, and here no member
		/// is mapped, so it collects all of them. TransferEngine.Upload fills this array with the
		/// element children of the Job element it finds.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] Any { get; set; }

		/// <summary>
		/// Unmapped attributes are handled the same way; Upload copies the Job element's own
		/// attributes here.
		/// </summary>
		[XmlAnyAttribute]
		public XmlAttribute[] AnyAttr { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class SubstitutionType
	{
		/// <summary>
		/// Same wildcard scheme as JobType. Upload passes a null SubstitutionType when the document
		/// has no Substitution element.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] Any { get; set; }

		[XmlAnyAttribute]
		public XmlAttribute[] AnyAttr { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public partial class SalaryDeclarationType
	{
		/// <summary>
		/// Same wildcard scheme; the elements belong to the declaration namespace, not the
		/// container one.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] Any { get; set; }

		[XmlAnyAttribute]
		public XmlAttribute[] AnyAttr { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class EmptyType
	{
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class UserAgentType
	{
		/// <summary>
		/// Upload fills these three from two fixed strings and the assembly's version number.
		/// </summary>
		public string Producer { get; set; }
		public string Name { get; set; }
		public string Version { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public partial class CompanyNameType
	{
		/// <summary>
		/// The XML name keeps the hyphens, which a C# identifier cannot contain, while the property
		/// drops them.
		/// </summary>
		[XmlElement ("HR-RC-Name")]
		public string HRRCName { get; set; }
	}

	/// <summary>
	/// The member names are the literal wire values. Upload parses its Language setting against
	/// them by name with a case-sensitive match, so "de" maps to de but "DE" or "en" falls back to
	/// fr.
	/// </summary>
	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public enum LanguageCodeType
	{
		de,
		fr,
		it,
	}

	/// <summary>Where the addressee's completion can be done, with the credentials it needs.</summary>
	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class AccessInformationType
	{
		/// <summary>
		/// The anyURI data type only affects the schema type; the value stays a plain string, which
		/// Completion.FullUrl later extends with query parameters.
		/// </summary>
		[XmlElement (DataType = "anyURI")]
		public string URL { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class NotificationType
	{
		public string QualityLevel { get; set; }
		public string DescriptionCode { get; set; }
		public string Description { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public enum FaultCodeType
	{
		Client,
		Server,
	}

	/// <summary>The processing state of one addressee of the declaration.</summary>
	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	[XmlInclude (typeof (WorkingStateMultiType))]
	public partial class WorkingStateType
	{
		public string InstitutionName { get; set; }
		public string State { get; set; }

		/// <summary>
		/// Each of the three lists is written as a wrapper element named after the property, with
		/// one Notification child per entry. TransferEngine.GetNotifications treats a null array as
		/// empty.
		/// </summary>
		[XmlArrayItem ("Notification", IsNullable = false)]
		public NotificationType[] Error { get; set; }

		[XmlArrayItem ("Notification", IsNullable = false)]
		public NotificationType[] Warning { get; set; }

		[XmlArrayItem ("Notification", IsNullable = false)]
		public NotificationType[] Info { get; set; }

		public AccessInformationType Completion { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
	public partial class WorkingStateMultiType : WorkingStateType
	{
		/// <summary>
		/// The IDREF attribute refers to an element elsewhere in the response by its ID.
		/// TransferEngine.AddStates passes this value on as State.Id.
		/// </summary>
		[XmlAttribute (DataType = "IDREF")]
		public string institutionIDRef { get; set; }
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum CantonType
	{
		/// <summary>
		/// The member names are the wire values, including EX after the two-letter cantons.
		/// </summary>
		AG, AI, AR, BE, BL, BS, FR, GE, GL, GR, JU, LU, NE, NW, OW, SG, SH, SO, SZ, TG, TI, UR, VD, VS, ZG, ZH, EX,
	}

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum SexType
	{
		M,
		F,
	}

	// Schema enumerations that appear only as field types of classes the client never serializes:
	// nothing names their values.

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum CivilStatusType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum ResidenceCategoryType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum DegreeOfRelationshipType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum EducationType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum SkillType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum PositionType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum PayAgreementType { }

	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration")]
	public enum WageFormType { }

	/// <summary>
	/// IncludeInSchema = false keeps this enum out of any schema exported from these types.
	/// </summary>
	[XmlType (Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration", IncludeInSchema = false)]
	public enum ItemChoiceType { }
}
