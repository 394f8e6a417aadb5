/*
 * Institution receivers add an institution instance to the reference and state kept by Receiver,
 * and read the institution id, comments and instance name from that instance. Create picks the
 * concrete type from the instance's interface: insurance instances go to Insurance.Create,
 * tax-at-source instances become TaxAtSource, and any other instance throws
 * NotImplementedException.
 */
namespace Quanotra.Brirelio.Model
{
	public abstract class Institution : Receiver, IInstitutionReference
	{
		internal static Institution Create(IReceiverReference reference, IInstitutionInstance instance, IInstitutionState state)
		{
			if (instance is IInsuranceInstance)
			{
				return Insurance.Create(reference as IInsuranceReference, instance as IInsuranceInstance, state as IInsuranceState);
			}
			
			if (instance is ITaxAtSourceInstance)
			{
                // The state is cast with as to the concrete TaxAtSourceState, so an
                // IInstitutionState of another class arrives as null instead of failing here.
                return new TaxAtSource(reference as IInstitutionReference, instance as ITaxAtSourceInstance, state as TaxAtSourceState);
			}

			throw new System.NotImplementedException();
		}
		
		protected Institution(IInstitutionReference reference, IInstitutionInstance instance, IInstitutionState state)
			: base (reference, state)
		{
			// The Strict comparison must hold before the instance is stored, so a reference and an
			// instance with different ReceiverIds never form an object.
			if (ReceiverIdEqualityComparer.Strict.Equals (reference.ReceiverId, instance.ReceiverId) == false)
			{
				throw new System.ArgumentException ("Reference and information should match");
			}
			
			this.instance	= instance;
		}


		#region IInstitutionInstance Members

		public string									InstitutionId
		{
			get
			{
				return this.instance.InstitutionId;
			}
		}

		public INotifications							Comment
		{
			get
			{
				return this.instance.Comment;
			}
		}

		public string									Comments
		{
			get
			{
				return this.instance.Comments;
			}
		}

			#endregion


		#region IReceiver

		/// <summary>
		/// Overrides Receiver.InstanceName, so the instance's name is used even when a state is
		/// present.
		/// </summary>
		public override string InstanceName
		{
			get
			{
				return this.instance.InstanceName;
			}
		}

		#endregion


		protected IInstitutionInstance					Instance
		{
			get
			{
				return this.instance;
			}
		}


		private readonly IInstitutionInstance			instance;
	}
}
