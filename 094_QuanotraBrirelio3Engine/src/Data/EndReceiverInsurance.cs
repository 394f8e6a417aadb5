namespace Quanotra.Brirelio3.Engine.Data
{
	/// <summary>
	/// Insurance end receiver, identified for equality by its kind and name; the institution id is
	/// carried along but plays no part in equality or hashing.
	/// </summary>
	public sealed class EndReceiverInsurance : EndReceiver
	{
		public EndReceiverInsurance(string name, EndReceiverInsuranceKind insuranceKind)
		{
			this.name = name;
			this.insuranceKind = insuranceKind;
		}

		/// <summary>
		/// The institution id is optional and stays null when the shorter constructor is used.
		/// </summary>
		public EndReceiverInsurance(string name, string institutionId, EndReceiverInsuranceKind insuranceKind)
			: this(name, insuranceKind)
		{
			this.institutionId = institutionId;
		}

		public override EndReceiverType Type
		{
			get
			{
				return EndReceiverType.Insurance;
			}
		}

		/// <summary>
		/// Gets the human-readable name of the insurance company.
		/// </summary>
		/// <value>
		/// The name or the insurance company.
		/// </value>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public string InstitutionId
		{
			get
			{
				return this.institutionId;
			}
		}

		/// <summary>
		/// Gets the kind of the insurance.
		/// </summary>
		/// <value>
		/// The kind.
		/// </value>
		public EndReceiverInsuranceKind Kind
		{
			get
			{
				return this.insuranceKind;
			}
		}

		/// <summary>
		/// Two instances with the same kind and name but different institution ids compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			EndReceiverInsurance erInsurance = obj as EndReceiverInsurance;
			return base.Equals(obj) &&
			       erInsurance != null &&
			       this.Kind == erInsurance.Kind &&
			       this.Name == erInsurance.Name;
		}

		/// <summary>
		/// Combines only kind and name, so it stays consistent with Equals; a null name contributes
		/// nothing.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = this.Kind.GetHashCode();
			if (this.Name != null)
			{
				hashCode ^= this.Name.GetHashCode();
			}
			return hashCode;
		}

		private readonly string name;
		private readonly string institutionId;
		private readonly EndReceiverInsuranceKind insuranceKind;
	}
}
