using System;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class Receiver :
		IReceiverReference, IReceiver
	{
		/// <summary>
		/// Both reference and institutions are required, even for an office where institutions is
		/// never used. The state may be null, but if given it must match the reference kind, or
		/// ArgumentException is thrown.
		/// </summary>
		public static Receiver Create(IReceiverReference reference, Institutions institutions, IReceiverState state)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}

			if (institutions == null)
			{
				throw new ArgumentNullException("institutions");
			}
			
			var institutionReference = reference as IInstitutionReference;
			if (institutionReference != null)
			{
				// This lookup runs before the state is checked, so a missing institution for the
				// reference id surfaces from the indexer first.
				var institutionInstance = institutions[reference.ReceiverId];
				if (state != null && !(state is IInstitutionState))
				{
					throw new ArgumentException("state");
				}
				else
				{
					return Institution.Create(institutionReference, institutionInstance, (IInstitutionState) state);
				}
			}

			var officeReference = reference as IOfficeReference;
			if (officeReference != null)
			{
				if (state != null && !(state is IOfficeState))
				{
					throw new ArgumentException("state");
				}
				else
				{
					return Office.Create(officeReference, (IOfficeState) state);
				}
			}

			throw new NotImplementedException();
		}

		protected Receiver(IReceiverReference reference, IReceiverState state)
		{
			// This uses the default comparer, which is looser than the strict comparer used in
			// Equals, so a state is accepted whenever the default comparer matches it to the
			// reference id.
			if (state != null && !ReceiverIdEqualityComparer.Default.Equals(reference.ReceiverId, state.ReceiverId))
			{
				throw new ArgumentException("Reference and information domains should match");
			}

			this.reference = reference;
			this.state = state;
		}

		public IReceiverReference Reference { get { return this.reference; } }

		public IReceiverState State { get { return this.state; } }

		/// <summary>
		/// Returns true if this receiver (institution or office) is associated with the distributor.
		/// </summary>
		public bool ProcessByDistributor
		{
			get { return this.reference.ProcessByDistributor; }
			set { this.reference.ProcessByDistributor = value; }
		}

		/// <summary>
		/// Gets an informational display name that generally includes the institution id.
		/// </summary>
		public virtual string InstanceName
		{
			// When a state is present, its name and id override the reference's. Institution
			// overrides this property to use its instance instead.
			get
			{
				if (this.state != null)
				{
					return this.state.InstanceName;
				}

				return this.reference.InstanceName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this receiver participates in two way communication
		/// with the distributor.
		/// </summary>
		public bool IsTwoWayCase { get { return this.reference.IsTwoWayCase; } }

		public ReceiverId ReceiverId
		{
			get
			{
				if (this.state != null)
				{
					return this.state.ReceiverId;
				}
				return this.reference.ReceiverId;
			}
		}

		public DomainId DomainId { get { return this.reference.DomainId; } }

		public BrirelioVersion Version
		{
			get { return this.reference.Version; }
		}

		/// <summary>
		/// These root accessors exist to satisfy the interfaces. Calling any of them always throws.
		/// </summary>
		public XElement Root
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public SdTag RootSdTag
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public SdcTag RootSdcTag
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public SdstTag RootSdstTag
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public virtual string ToString(IIndent indent)
		{
			//	The Receiver is a GUI object. Hide its state information
			//	and return the basic stuff from the reference.

			return this.reference.ToString(indent);
		}

		public virtual bool Equals(IReceiver other)
		{
			//	Using the strict comparer here because non-matching, concrete and
			//	IAnyComplementaryDomain receiver ids should not be considered equal to
			//	the distributor.

			return
				other != null &&
				ReceiverIdEqualityComparer.Strict.Equals(this.ReceiverId, other.ReceiverId);
		}

		public override string ToString()
		{
			return this.ReceiverId.ToString();
		}

		/// <summary>
		/// The hash uses the ReceiverId's own hash while Equals uses the strict comparer. Both must
		/// keep agreeing, or hashed collections of receivers break.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ReceiverId.GetHashCode();
		}

		public sealed override bool Equals(object obj)
		{
			return this.Equals(obj as IReceiver);
		}

		private readonly IReceiverReference reference;
		private readonly IReceiverState state;
	}
}
