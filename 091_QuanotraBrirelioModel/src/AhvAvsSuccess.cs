/*
 * Wraps an AHV-AVS Success element. The staff list, summary and changes date can be reached only
 * through Result, which is null unless a Staff child exists. ResultType is a thin view whose
 * getters call back into the owning wrapper, so every access re-reads the XML and builds new
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsSuccess : AhvAvsMinimalResultStatus, IResultSuccess
	{
		public AhvAvsSuccess(XElement element)
			: base(element)
		{
		}

		public AhvAvsSuccess(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public AhvAvsTotalsConsumer QuittanceWithoutCompletion
		{
			get
			{
				XElement e = this.Element (SdcTag.AhvAvsQuittanceWithoutCompletion);

				if (e != null)
				{
					return new AhvAvsTotalsConsumer (e, this.Version);
				}
				
				return null;
			}
		}

		/// <summary>
		/// Builds a new ResultType on each read, so two reads give two different objects that share
		/// one owner.
		/// </summary>
		public AhvAvsSuccess.ResultType Result
		{
			get
			{
				if (this.HasResult)
				{
					return new AhvAvsSuccess.ResultType (this);
				}
				
				return null;
			}
		}

		private bool HasResult
		{
			get
			{
				return this.Element (SdcTag.Staff) != null;
			}
		}

		private DateTime ChangesConsideredUpTo
		{
			get
			{
				// The explicit DateTime cast throws ArgumentNullException when
				// ChangesConsideredUpTo is missing, even if Staff is present.
				return (DateTime)this.Element (SdcTag.ChangesConsideredUpTo);
			}
		}

		private AhvAvsPersons Staff
		{
			get
			{
				XElement e = this.Element (SdcTag.Staff);
				
				if (e != null)
				{
					return new AhvAvsPersons (e, this.Version);
				}
				
				return null;
			}
		}

		private AhvAvsSummary Summary
		{
			get
			{
				XElement e = this.Element (SdcTag.Summary);

				if (e != null)
				{
					return new AhvAvsSummary (e, this.Version);
				}
				
				return null;
			}
		}

		public class ResultType
		{
			/// <summary>
			/// The constructor is internal, so only code in this assembly, such as Result, can
			/// create a view.
			/// </summary>
			internal ResultType(AhvAvsSuccess owner)
			{
				this.owner = owner;
			}

			public AhvAvsSuccess Owner
			{
				get
				{
					return this.owner;
				}
			}

			public DateTime ChangesConsideredUpTo
			{
				get
				{
					return this.owner.ChangesConsideredUpTo;
				}
			}

			public AhvAvsPersons Staff
			{
				get
				{
					return this.owner.Staff;
				}
			}

			public AhvAvsSummary Summary
			{
				get
				{
					return this.owner.Summary;
				}
			}
			
			private readonly AhvAvsSuccess owner;
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Success;
			}
		}
	}
}
