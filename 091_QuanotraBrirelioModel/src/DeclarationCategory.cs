/*
 * Models a declaration category as an optional entry, zero or more mutations and an optional
 * withdrawal. Each detail shares a base that reads a ValidAsOf date, and the entry detail adds a
 * parsed reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class DeclarationCategory : SdModel
	{
		public DeclarationCategory(XElement element) : base(element)
		{
		}

		public DeclarationCategory(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public DeclarationCategoryDetailEntry Entry {
			get 
			{
				var element = Element (SdTag.Entry) as XElement;
				if (element != null)
					return new DeclarationCategoryDetailEntry (element, Version);
				return null;
			}
		}

		/// <summary>
		/// The query is deferred, so each enumeration wraps the Mutation children again in new
		/// models; an element with no Mutation children yields an empty sequence, not null.
		/// </summary>
		public IEnumerable<DeclarationCategoryDetailMutation> Mutation {
			get 
			{
				return from e in Elements (SdTag.Mutation)
					select new DeclarationCategoryDetailMutation (e, Version);
			}
		}

		public DeclarationCategoryDetailWithdrawal Withdrawal {
			get 
			{
				var element = Element (SdTag.Withdrawal) as XElement;
				if (element != null)
					return new DeclarationCategoryDetailWithdrawal (element, Version);
				return null;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.DeclarationCategory;}
		}
	}

	/// <summary>
	/// Shared base for the detail kinds, providing the ValidAsOf date; reading that date throws if
	/// the element is missing, since the cast target is non-nullable.
	/// </summary>
	public class DeclarationCategoryDetailBase : SdModel
	{
		public DeclarationCategoryDetailBase(XElement element) : base(element)
		{
		}

		public DeclarationCategoryDetailBase(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public DateTime ValidAsOf {
			get { return (DateTime) Element (SdTag.ValidAsOf); }
		}
	}

	public class DeclarationCategoryDetailEntry : DeclarationCategoryDetailBase
	{
		public DeclarationCategoryDetailEntry(XElement element) : base(element)
		{
		}

		public DeclarationCategoryDetailEntry(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public DeclarationCategoryReasonEntry Reason {
			get 
			{
				string reason = (string) Element (SdTag.Reason);
				// Parsing ignores case, so "abc" and "ABC" both match a member named Abc; a
				// missing Reason element gives null, which Enum.Parse rejects with an exception.
				return (DeclarationCategoryReasonEntry)Enum.Parse (typeof (DeclarationCategoryReasonEntry), reason, true);
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Entry;}
		}
	}
}
