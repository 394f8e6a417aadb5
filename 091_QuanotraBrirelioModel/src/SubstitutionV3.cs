using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SubstitutionV3 : Substitution
	{
		/// <summary>
		/// Without a response id, the literal "EIV" is stored as the predecessor id.
		/// </summary>
		public SubstitutionV3(RequestContext requestContext)
			// If no response exists, the EIV is simply omitted.
			// This might happen if the current sender is a Bit101 sender (distributor), in which case no acknowledgement has arrived from the
			// Company sender.
			// Specifically, in the case of a substitution, the Bit101 sender acts as a new sender to the party which asked it to substitute
			// the Company sender (the substituee). As such, it has no other choice but to omit the EIV.
			: this(requestContext.RequestId, "EIV")
		{ }
		public SubstitutionV3(ResponseContext responseContext)
			: this(responseContext.RequestId, responseContext.ResponseId)
		{ }
		/// <summary>
		/// The response id becomes the predecessor id, and the request id is stored separately.
		/// </summary>
		public SubstitutionV3(string predecessorRequestId, string predecessorResponseIdWithAcceptedState)
			: base(predecessorResponseIdWithAcceptedState, BrirelioVersion.V3)
		{
			this.PredecessorRequestId = predecessorRequestId;
		}
		
		public SubstitutionV3(XElement element)
			: base(element, BrirelioVersion.V3)
		{ }
	
		public string PredecessorRequestId
		{
			get
			{
				// This throws only if Version is V4 or later. These constructors always pass V3.
				if (this.Version >= BrirelioVersion.V4)
				{
					throw this.PropertyNotAvailableException(SdcTag.PredecessorRequestId);
				}

				return (string) this.Element(SdcTag.PredecessorRequestId);
			}
			private set
			{
				if (this.Version >= BrirelioVersion.V4)
				{
					throw this.PropertyNotAvailableException(SdcTag.PredecessorRequestId);
				}

				this.SetValue(SdcTag.PredecessorRequestId, value);
			}
		}

		#region Overridden System.Object members

		/// <summary>
		/// Requires the same predecessor id and a SubstitutionV3 with the same request id.
		/// Comparing with a V4 instance is therefore false from this side only.
		/// </summary>
		public override bool Equals(ISdModel other)
		{
			if (!base.Equals(other))
			{
				return false;
			}

			var nullableOther = other as SubstitutionV3;
			if (nullableOther == null || this.PredecessorRequestId != nullableOther.PredecessorRequestId)
			{
				return false;
			}

			

			return true;
		}

		#endregion
		
		#region Overridden GetHashCode members

		public override int GetHashCode()
		{
			// XOR of both ids. It throws if either one is null.
			return base.GetHashCode() ^ this.PredecessorRequestId.GetHashCode();
		}

		#endregion

		public override void AssertValid()
		{
		}

		/// <summary>
		/// The request id element is written before the predecessor id element.
		/// </summary>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.PredecessorRequestId;
				yield return SdcTag.PredecessorIdWithAcceptedState;
			}
		}
	}
}
