using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// A <c>Substitution</c> can be used to ask another sender to retry. What kind of sender the other sender is
	/// does not matter. For example, a Company sender might substitute another Company sender or a Bit101 sender.
	/// Further, a Bit101 sender might substitute a Company or a Bit101 sender.
	/// </summary>
	public abstract class Substitution : SdModel, ISubstitution
	{
		#region Creation

		/// <summary>
		/// Picks the concrete type by version. Anything below V4 becomes SubstitutionV3, and
		/// everything else, including later versions, becomes SubstitutionV4.
		/// </summary>
		public static ISubstitution Create(XElement element, BrirelioVersion version)
		{
			// If "Brirelio V3" is used, return a V3 substitution, else return a V4.
			if (version < BrirelioVersion.V4)
			{
				return new SubstitutionV3(element);
			}
			else
			{
				return new SubstitutionV4(element);
			}
		}
		
		public Substitution(string predecessorIdWithAcceptedState, BrirelioVersion version)
			: this(version)
		{
			// Written through SetValue into the predecessor-id child element.
			this.PredecessorIdWithAcceptedState = predecessorIdWithAcceptedState;
		}
		public Substitution(BrirelioVersion version)
			: base(version, SdcTag.Substitution)
		{ }
		public Substitution(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }

		#endregion



		#region Overridden System.Object members

		/// <summary>
		/// Throws when the predecessor id is null. It hashes the same field that Equals compares.
		/// </summary>
		public override int GetHashCode()
		{
			return this.PredecessorIdWithAcceptedState.GetHashCode();
		}

		#endregion

		public string PredecessorIdWithAcceptedState
		{
			get
			{
				return (string) this.Element(SdcTag.PredecessorIdWithAcceptedState);
			}
			private set
			{
				this.SetValue(SdcTag.PredecessorIdWithAcceptedState, value);
			}
		}

		
		
		#region SdModel members
		
		public override void AssertValid()
		{
		}
		
		#endregion
		
		
		#region ISyncSdcModel
		
		/// <summary>
		/// Two substitutions are equal when their predecessor ids match, whatever their concrete
		/// type.
		/// </summary>
		public override bool Equals(ISdModel other)
		{
			var nullableOther = other as ISubstitution;

			return
				nullableOther != null
				&& this.PredecessorIdWithAcceptedState == nullableOther.PredecessorIdWithAcceptedState;
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Substitution;
			}
		}
		
		
		#endregion
	}
}
