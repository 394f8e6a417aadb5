

/*
 * Wraps the XML of a BvgLpp salary reply in typed, read-only objects, each built around one
 * XElement and the BrirelioVersion it was read under. BvgLppSalaryResult picks a status child:
 * CompletionReleaseIsMissing, Processing or Success. BvgLppSuccess then leads to a Staff of
 * Identified, Unknown and Missing person lists, where each person holds a list of contributions,
 * and to a Summary of counts. No wrapper caches anything: every property reads its child element
 * again and builds a fresh wrapper. A missing optional child therefore gives null, while a missing
 * required value makes its conversion throw. Each class names the root tags it accepts through
 * AllowedSdcRootTags or AllowedSdRootTags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	// Complex types, elements

	public abstract class BvgLppMinimalResultStatus : ResultStatus
	{
		public BvgLppMinimalResultStatus(XElement element)
			: base(element)
		{
		}
		/// <summary>
		/// The version given here is handed on to every child wrapper, and version-dependent
		/// properties such as ContributionsPerson.CivilStatus compare against it.
		/// </summary>
		public BvgLppMinimalResultStatus(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		// child elements:

		public BvgLppInstance Institution
		{
			// Returns null when there is no Institution child; otherwise it builds a new
			// BvgLppInstance on each read, carrying this object's version.
			get	{ XElement e = this.Element(SdcTag.Institution); return (e == null) ? null : new BvgLppInstance(e, this.Version); }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				// The abstract base accepts any of the three status tags; each concrete subclass
				// below narrows the set to its own single tag.
				yield return SdcTag.CompletionReleaseIsMissing;
				yield return SdcTag.Processing;
				yield return SdcTag.Success;
			}
		}
	}

	/// <summary>
	/// Status wrapper for a CompletionReleaseIsMissing element; it adds nothing beyond the
	/// inherited Institution but restricts the root to that one tag.
	/// </summary>
	public class BvgLppCompletionReleaseIsMissing : BvgLppMinimalResultStatus, ICompletionReleaseIsMissing
	{
		public BvgLppCompletionReleaseIsMissing(XElement element)
			: base(element)
		{
		}
		public BvgLppCompletionReleaseIsMissing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompletionReleaseIsMissing;
			}
		}
	}

	/// <summary>
	/// One contribution entry, either a record with amounts or an entry flagged by the presence of
	/// an Unknown, Missing or NoContributionsAvailable child; callers reach the data through Valid
	/// or Invalid, since the underlying properties are private.
	/// </summary>
	public class BvgLppContribution : SdModel
	{
		public BvgLppContribution(XElement element)
			: base (element)
		{
		}
		public BvgLppContribution(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		// valid or invalid?
		
		private bool IsValid
		{
			// Validity rests only on the presence of EmployeeContribution; the other amounts are
			// optional.
			get { return this.Element(SdTag.EmployeeContribution) != null; }
		}

		private bool IsInvalid
		{
			// This is computed independently of IsValid. An element with both EmployeeContribution
			// and a Missing child makes both Valid and Invalid non-null, and an element with
			// neither makes both null, so callers test each.
			get { return this.Unknown || this.Missing || this.NoContributionsAvailable; }
		}

		// child elements:

		public BvgLppAssuranceCategoryCodeDiff BvgLppCode
		{
			get { XElement e = this.Element(SdTag.BvgLppCode); return (e == null) ? null : new BvgLppAssuranceCategoryCodeDiff(e, this.Version); }
		}

		// (only valid)

		public class ValidType
		{
			/// <summary>
			/// Holds only the owning contribution; every property reads through to it, so values
			/// always follow the underlying XElement.
			/// </summary>
			private readonly BvgLppContribution owner;

			internal ValidType(BvgLppContribution owner)
			{
				this.owner = owner;
			}

			public BvgLppContribution Owner
			{
				get { return owner;  }
			}
			public BvgLppAssuranceCategoryCodeDiff BvgLppCode
			{
				get { return owner.BvgLppCode;  }
			}

			// child elements:

			public DateTime? ValidAsOf
			{	get { return this.owner.ValidAsOf; }
			}

			// child elements (required):

			public decimal EmployeeContribution
			{	get { return this.owner.EmployeeContribution; }
			}

			/// <summary>
			/// Null when the child is absent, through XElement's nullable decimal conversion; a
			/// present but non-numeric value throws FormatException.
			/// </summary>
			public decimal? EmployerContribution
			{	get { return this.owner.EmployerContribution; }
			}

			public decimal? ThirdPartyContribution
			{	get { return this.owner.ThirdPartyContribution; }
			}
		}

		public ValidType Valid
		{
			// A new view is built on each read; null means there is no EmployeeContribution child.
			get { return IsValid ? new ValidType(this) : null; }
		}

		private DateTime? ValidAsOf
		{
			// Null when ValidAsOf is absent; present text must be in XML date-time form for the
			// conversion to succeed.
			get	{ return (DateTime?)this.Element(SdTag.ValidAsOf); }
		}

		// child elements (required):

		private decimal EmployeeContribution
		{
			// Throws ArgumentNullException when EmployeeContribution is absent; ValidType is only
			// created when IsValid found that child, so reads through Valid do not hit that case.
			get	{ return (decimal)this.Element(SdTag.EmployeeContribution); }
		}

		private decimal? EmployerContribution
		{
			get	{ return (decimal?)this.Element(SdTag.EmployerContribution); }
		}

		private decimal? ThirdPartyContribution
		{
			get	{ return (decimal?)this.Element(SdTag.ThirdPartyContribution); }
		}


		// (only invalid)

		public class InvalidType
		{
			/// <summary>
			/// Same pattern as ValidType: a thin view that forwards each flag to the owner's
			/// private properties.
			/// </summary>
			private readonly BvgLppContribution owner;

			internal InvalidType(BvgLppContribution owner)
			{
				this.owner = owner;
			}

			public BvgLppContribution Owner
			{
				get { return owner; }
			}
			public BvgLppAssuranceCategoryCodeDiff BvgLppCode
			{
				get { return owner.BvgLppCode; }
			}

			// child elements:

			public bool Unknown
			{
				get { return owner.Unknown; }
			}

			public bool Missing
			{
				get { return owner.Missing; }
			}

			public bool NoContributionsAvailable
			{
				get { return owner.NoContributionsAvailable; }
			}
		}

		public InvalidType Invalid
		{
			// New view per read; null unless at least one of the three marker children is present.
			get { return this.IsInvalid ? new InvalidType(this) : null; }
		}

		// child elements:

		private bool Unknown
		{
			// Markers are tested by presence alone and their content is ignored, so an empty
			// Unknown element counts.
			get { return this.Element(SdTag.Unknown) != null; }
		}

		private bool Missing
		{
			get { return this.Element(SdTag.Missing) != null; }
		}

		private bool NoContributionsAvailable
		{
			get { return this.Element(SdTag.NoContributionsAvailable) != null; }
		}


		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Contribution; }
		}
	}

	/// <summary>
	/// Enumerates the Contribution children in document order. The sequence is lazy, so each
	/// enumeration re-queries the element and creates new BvgLppContribution objects, and an
	/// element with no Contribution children yields an empty sequence.
	/// </summary>
	public class BvgLppContributions : SdModel, IEnumerable<BvgLppContribution>
	{
		public BvgLppContributions(XElement element)
			: base(element)
		{
		}
		public BvgLppContributions(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		#region IEnumerable<BvgLppContribution> Members

		public IEnumerator<BvgLppContribution> GetEnumerator()
		{
			return this.Contribution.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator delegates to the generic one, so both walk the same
			// sequence.
			return this.GetEnumerator();
		}

		#endregion

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Contributions; }
		}

		// child elements:

		private IEnumerable<BvgLppContribution> Contribution
		{
			get { return this.Elements(SdTag.Contribution).Select(e => new BvgLppContribution(e, Version)); }
		}
	}

	public class BvgLppProcessing : BvgLppMinimalResultStatus, Quanotra.Brirelio.Model.IResultProcessing
	{
		public BvgLppProcessing(XElement element)
			: base(element)
		{
		}
		public BvgLppProcessing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public DateTime? ExpectedAvailability
		{
			// Null when the ExpectedAvailability child is absent.
			get	{ return (DateTime?)this.Element(SdcTag.ExpectedAvailability); }
		}


		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Processing; }
		}
	}

	/// <summary>
	/// Receiver result for the BvgLpp domain, created by SalaryResult from its BvgLpp child; it
	/// overrides three status accessors so they return BvgLpp-specific wrappers.
	/// </summary>
	public class BvgLppSalaryResult : ReceiverSalaryResult, Quanotra.Brirelio.Model.IInsuranceSalaryResult, Quanotra.Brirelio.Model.IInstitutionSalaryResult
	{
		public BvgLppSalaryResult(XElement element)
			: base(element)
		{
		}
		public BvgLppSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}


		#region IResultStatus Members

		public override ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			// Each status accessor returns null when its child is missing; each wrapper's accepted
			// root tag matches the child tag looked up here.
			get	{ XElement e = this.Element(SdcTag.CompletionReleaseIsMissing); return (e == null)? null : new BvgLppCompletionReleaseIsMissing(e, this.Version); }
		}

		public override IResultProcessing Processing
		{
			get	{ XElement e = this.Element(SdcTag.Processing); return (e == null)? null : new BvgLppProcessing(e, this.Version); }
		}

		public override IResultSuccess Success
		{
			get { XElement e = this.Element(SdcTag.Success); return (e == null) ? null : new BvgLppSuccess(e, this.Version); }
		}

		#endregion

		public override DomainId DomainId
		{
			get { return DomainId.BvgLpp; }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.BvgLpp;
			}
		}
	}

	/// <summary>
	/// Success status for BvgLpp, linking to code descriptions, staff details and summary counts
	/// besides the inherited Institution.
	/// </summary>
	public class BvgLppSuccess : BvgLppMinimalResultStatus, Quanotra.Brirelio.Model.IResultSuccess
	{
		public BvgLppSuccess(XElement element)
			: base(element)
		{
		}
		public BvgLppSuccess(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public BvgLppCodeDescriptions CodeDescriptions
		{
			get	{ XElement e = this.Element(SdcTag.CodeDescriptions); return (e == null) ? null : new BvgLppCodeDescriptions(e, Version); }
		}

		public DateTime ChangesConsideredUpTo
		{
			// Required value: the non-nullable DateTime conversion throws ArgumentNullException
			// when ChangesConsideredUpTo is missing, unlike the optional children beside it.
			get	{ return (DateTime)this.Element(SdcTag.ChangesConsideredUpTo); }
		}

		public ContributionsStaff Staff
		{
			get	{ XElement e = this.Element(SdcTag.Staff); return (e == null) ? null : new ContributionsStaff(e, this.Version); }
		}

		public Summary Summary
		{
			get	{ XElement e = this.Element(SdcTag.Summary); return (e == null) ? null : new Summary(e, this.Version); }
		}


		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Success; }
		}
	}

	/// <summary>
	/// Counters read from a ContributionsBvgLppCode element, which is reached through
	/// Summary.ContributionsBvgLppCode.
	/// </summary>
	public class BvgLppSummaryContributions : SdModel
	{
		public BvgLppSummaryContributions(XElement element)
			: base(element)
		{
		}
		public BvgLppSummaryContributions(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public int Identical
		{
			// All seven counters use the non-nullable int conversion, so a missing child throws
			// ArgumentNullException and non-integer text throws FormatException.
			get { return (int)this.Element(SdTag.Identical); }
		}

		public int ManualMutationRequiredFrom
		{
			get { return (int)this.Element(SdTag.ManualMutationRequiredFrom); }
		}

		public int AutomaticMutationPossibleFrom
		{
			get { return (int)this.Element(SdTag.AutomaticMutationPossibleFrom); }
		}

		public int AutomaticMutationProcessedFrom
		{
			get { return (int)this.Element(SdTag.AutomaticMutationProcessedFrom); }
		}

		public int MappedFrom
		{
			get { return (int)this.Element(SdTag.MappedFrom); }
		}

		public int Unknown
		{
			get { return (int)this.Element(SdTag.Unknown); }
		}

		public int Missing
		{
			get { return (int)this.Element(SdTag.Missing); }
		}


		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.ContributionsBvgLppCode; }
		}
	}

	/// <summary>
	/// One person in a staff group, with identification, personal data and the person's list of
	/// contributions.
	/// </summary>
	public class ContributionsPerson : SdNotificationsGroup
	{
		public ContributionsPerson(XElement element)
			: base(element)
		{
		}
		public ContributionsPerson(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public SocialInsuranceIdentification SocialInsuranceIdentification
		{
			get	{ XElement e = this.Element(SdTag.SocialInsuranceIdentification); return (e == null) ? null : new SocialInsuranceIdentification(e, Version); }
		}

		public string Lastname
		{
			get { return (string)this.Element(SdTag.Lastname); }
		}

		public string Firstname
		{
			get { return (string)this.Element(SdTag.Firstname); }
		}

		public Sex Sex
		{
			// The string cast gives null for a missing Sex child, and Enum.Parse then throws
			// ArgumentNullException. Otherwise the text must match a Sex member name with exact
			// case, or ArgumentException is thrown.
			get { string e = (string)this.Element(SdTag.Sex); return (Sex)Enum.Parse(typeof(Sex), e); }
		}

		public DateTime? DateOfBirth
		{
			get	{ return (DateTime?)this.Element(SdTag.DateOfBirth); }
		}

		public ICivilStatusAndDate CivilStatus
		{
			get
			{
				// Before V4 the civil status comes from a V3 wrapper built on the person itself,
				// so this branch never returns null. From V4 on it comes from a separate
				// CivilStatus child and is null when that child is missing.
				if (this.Version < BrirelioVersion.V4)
				{
					return new CivilStatusAndDateV3(this);
				}
				else
				{
					XElement e = this.Element(SdTag.CivilStatus);
					return (e == null) ? null : new CivilStatusAndDateV4(e, this.Version);
				}
			}
		}

		public BvgLppContributions Contributions
		{
			get	{ XElement e = this.Element(SdTag.Contributions); return (e == null) ? null : new BvgLppContributions(e, this.Version); }
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Person;
			}
		}
	}

	/// <summary>
	/// A group of persons, yielding its Person children lazily and in document order and rebuilding
	/// the wrappers on every enumeration.
	/// </summary>
	public class ContributionsPersons : SdModel, IEnumerable<ContributionsPerson>
	{
		public ContributionsPersons(XElement element)
			: base(element)
		{
		}
		public ContributionsPersons(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		#region IEnumerable<ContributionsPerson> Members

		public IEnumerator<ContributionsPerson> GetEnumerator()
		{
			return this.Person.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				// The root may be any of the three group tags, because ContributionsStaff uses
				// this one class for the Identified, Unknown and Missing groups.
				yield return SdTag.Identified;
				yield return SdTag.Unknown;
				yield return SdTag.Missing;
			}
		}

		private IEnumerable<ContributionsPerson> Person
		{
			get	{ return this.Elements(SdTag.Person).Select(e => new ContributionsPerson(e, this.Version)); }
		}
	}

	/// <summary>
	/// Splits the staff of a success reply into Identified, Unknown and Missing person groups; an
	/// absent group reads as null, not as an empty list.
	/// </summary>
	public class ContributionsStaff : SdModel
	{
		public ContributionsStaff(XElement element)
			: base(element)
		{
		}
		public ContributionsStaff(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public ContributionsPersons Identified
		{
			get	{ XElement e = this.Element(SdTag.Identified); return (e == null) ? null : new ContributionsPersons(e, this.Version); }
		}

		public ContributionsPersons Unknown
		{
			get	{ XElement e = this.Element(SdTag.Unknown); return (e == null) ? null : new ContributionsPersons(e, this.Version); }
		}

		public ContributionsPersons Missing
		{
			get	{ XElement e = this.Element(SdTag.Missing); return (e == null) ? null : new ContributionsPersons(e, this.Version); }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Staff; }
		}
	}

	/// <summary>
	/// Aggregate counts for a success reply: person totals and contribution counters, each null
	/// when its child is absent.
	/// </summary>
	public class Summary : SdModel
	{
		public Summary(XElement element)
			: base(element)
		{
		}
		public Summary(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public SummaryPersons Persons
		{
			get { XElement e = this.Element(SdTag.Persons); return (e == null) ? null : new SummaryPersons(e, this.Version); }
		}

		public BvgLppSummaryContributions ContributionsBvgLppCode
		{
			get { XElement e = this.Element(SdTag.ContributionsBvgLppCode); return (e == null) ? null : new BvgLppSummaryContributions(e, this.Version); }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Summary; }
		}
	}

	/// <summary>
	/// Person totals split into the same three groups as ContributionsStaff, each wrapped as a
	/// SummaryPersonsTotal.
	/// </summary>
	public class SummaryPersons : SdModel
	{
		public SummaryPersons(XElement element)
			: base(element)
		{
		}
		public SummaryPersons(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public SummaryPersonsTotal Identified
		{
			get	{ XElement e = this.Element(SdTag.Identified); return (e == null) ? null : new SummaryPersonsTotal(e, this.Version); }
		}

		public SummaryPersonsTotal Unknown
		{
			get { XElement e = this.Element(SdTag.Unknown); return (e == null) ? null : new SummaryPersonsTotal(e, this.Version); }
		}

		public SummaryPersonsTotal Missing
		{
			get	{ XElement e = this.Element(SdTag.Missing); return (e == null) ? null : new SummaryPersonsTotal(e, this.Version); }
		}


		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Persons;
			}
		}
	}

	/// <summary>
	/// Total and DetailsAvailable are required integers, so a missing child makes the int
	/// conversion throw; one class serves all three groups, as its root tags show.
	/// </summary>
	public class SummaryPersonsTotal : SdModel
	{
		public SummaryPersonsTotal(XElement element)
			: base(element)
		{
		}
		public SummaryPersonsTotal(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public int Total
		{
			get { return (int)this.Element(SdTag.Total); }
		}

		public int DetailsAvailable
		{
			get { return (int)this.Element(SdTag.DetailsAvailable); }
		}


		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Identified;
				yield return SdTag.Unknown;
				yield return SdTag.Missing;
			}
		}
	}
}
