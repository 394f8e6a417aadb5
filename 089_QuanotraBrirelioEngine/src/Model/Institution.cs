/*
 * Builds an institution receiver from its reference, its instance data and an optional state,
 * picking the concrete subclass by the runtime type of the instance. The constructor checks that
 * the reference and the instance name the same receiver, and the identifying properties are read
 * straight from the instance data.
 */
using System;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class Institution :
		Receiver, IInstitutionReference, IInstitutionInstance
	{
		/// <summary>
		/// Insurance kinds are tested first, and any other instance type throws
		/// NotImplementedException.
		/// </summary>
		internal static Institution Create(IReceiverReference reference, IInstitutionInstance instance, IInstitutionState state)
		{
			var insuranceInstance = instance as IInsuranceInstance;
			if (insuranceInstance != null)
			{
				return Insurance.Create(
					reference as IInsuranceReference,
					insuranceInstance,
					state as IInsuranceState);
			}

			var taxAtSourceInstance = instance as ITaxAtSourceInstance;
			if (taxAtSourceInstance != null)
			{
				return new TaxAtSource(
					reference as IInstitutionReference,
					taxAtSourceInstance,
					state as TaxAtSourceState);
			}

			throw new NotImplementedException();
		}

		protected Institution(IInstitutionReference reference, IInstitutionInstance instance, IInstitutionState state)
			: base(reference, state)
		{
			// The base constructor has already compared the reference with the state; here the
			// strict comparer checks the reference against the instance. Both must be non-null,
			// because both are dereferenced.
			if (!ReceiverIdEqualityComparer.Strict.Equals(reference.ReceiverId, instance.ReceiverId))
			{
				throw new ArgumentException("Reference and information should match");
			}

			this.instance = instance;
		}

		public string InstitutionId { get { return this.instance.InstitutionId; } }

		public INotifications Comment { get { return this.instance.Comment; } }

		public string Comments { get { return this.instance.Comments; } }

		/// <summary>
		/// Gets an informational display name that generally includes the institution id.
		/// </summary>
		public override string InstanceName { get { return this.instance.InstanceName; } }

		protected IInstitutionInstance Instance { get { return this.instance; } }

		private readonly IInstitutionInstance instance;
	}
}
