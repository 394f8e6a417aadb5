/*
 * Base receiver wrapping a reference and an optional state. Create checks its arguments and then
 * dispatches. Institution references look up their instance in institutions by ReceiverId and go
 * to Institution.Create, office references go to Office.Create, and others throw. When a state is
 * present, ReceiverId and InstanceName come from it, otherwise from the reference. DomainId,
 * Version and the flags always come from the reference. Equality and hashing both rest on
 * ReceiverId.
 */
using Quanotra;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class Receiver : IReceiverReference, System.IEquatable<IReceiver>
	{
		public static Receiver Create(IReceiverReference reference, Institutions institutions, IReceiverState state)
		{
			if (reference == null)
			{
				throw new System.ArgumentNullException("reference");
			}
			if (institutions == null)
			{
				throw new System.ArgumentNullException("institutions");
			}

			if (reference is IInstitutionReference)
			{
				// The lookup uses the reference's ReceiverId, so the instance is found before the
				// state is checked.
				IInstitutionInstance instance = institutions[reference.ReceiverId];

				// A null state is allowed, but a non-null state of the wrong kind throws
				// ArgumentException before any object is built.
				if (state != null && !(state is IInstitutionState))
				{
					throw new System.ArgumentException("state");
				}

				return Institution.Create(reference as IInstitutionReference, instance, state as IInstitutionState);
			}

			if (reference is IOfficeReference)
			{
				if (state != null && !(state is IOfficeState))
				{
					throw new System.ArgumentException("state");
				}

				return Office.Create(reference as IOfficeReference, state as IOfficeState);
			}

			throw new System.NotImplementedException();
		}


		protected Receiver(IReceiverReference reference, IReceiverState state)
		{
			//	Ce constructeur est abstrait. Il ne peut pas être appelé directement.
			
			if (state != null && ReceiverIdEqualityComparer.Default.Equals(reference.ReceiverId, state.ReceiverId) == false)
			{
				throw new System.ArgumentException("Reference and information domains should match");
			}

			this.reference			= reference;
			this.state				= state;
		}
		
		
		public IReceiverReference						Reference
		{
			get
			{
				return this.reference;
			}
		}

		public IReceiverState							State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// The setter writes through to the shared reference, so the change shows on every holder
		/// of that reference.
		/// </summary>
		public bool ProcessByDistributor
		{
			get
			{
				return this.reference.ProcessByDistributor;
			}
			set
			{
				this.reference.ProcessByDistributor = value;
			}
		}

		public virtual string InstanceName
		{
			get
			{
				if (this.state != null)
				{
					return this.state.InstanceName;
				}
				else
				{
					return this.reference.InstanceName;
				}
			}
		}
		
		public bool IsTwoWayCase
		{
			get
			{
				return this.reference.IsTwoWayCase;
			}
		}
		
		
		public ReceiverId								ReceiverId
		{
			get
			{
				if (this.state != null)
				{
					return this.state.ReceiverId;
				}
				else
				{
					return this.reference.ReceiverId;
				}
			}
		}

		public DomainId									DomainId
		{
			get
			{
				return this.reference.DomainId;
			}
		}
		
		public BrirelioVersion							Version
		{
			get
			{
				return this.reference.Version;
			}
		}
		
		/// <summary>
		/// A receiver keeps no XML element, so Root and the three root-tag properties below throw
		/// NotSupportedException whenever they are read.
		/// </summary>
		public XElement									Root
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public SdTag									RootSdTag
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public SdcTag									RootSdcTag
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public SdstTag									RootSdstTag
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}


		public virtual string ToString(Quanotra.IIndent indent)
		{
			// The cast throws InvalidCastException if the reference does not implement ISdModel.
			return ((ISdModel) this.reference).ToString (indent);
		}


		#region Equality

		public virtual bool							Equals(IReceiver other)
		{
			// Compares the ReceiverId properties, so for a receiver with a state, the state's id
			// is used.
			return other != null && ReceiverIdEqualityComparer.Strict.Equals (this.ReceiverId, other.ReceiverId);
		}

		public override string						ToString()
		{
			return this.ReceiverId.ToString ();
		}

		/// <summary>
		/// Hashes the same ReceiverId that Equals compares. Strictly equal ids must hash alike for
		/// receivers to work as set or dictionary keys.
		/// </summary>
		public override int							GetHashCode()
		{
			return this.ReceiverId.GetHashCode ();
		}

		/// <summary>
		/// Sealed so that subclasses change equality only through Equals(IReceiver). An object that
		/// is not an IReceiver becomes null and compares unequal.
		/// </summary>
		public sealed override bool					Equals(object obj)
		{
			return this.Equals (obj as IReceiver);
		}

		#endregion


		private readonly IReceiverReference				reference;
		private readonly IReceiverState					state;
	}
}
