namespace Quanotra.Brirelio3.Engine.Data
{
	/// <summary>
	/// Outcome of the plausibility check for a single end receiver; Type tells which subclass it
	/// is.
	/// </summary>
	public abstract class PlausibilityResult
	{
		public PlausibilityResult(EndReceiver endReceiver)
		{
			this.endReceiver = endReceiver;
		}

		/// <summary>
		/// Gets the end receiver (insurance company) for which this is valid.
		/// </summary>
		/// <value>
		/// The end receiver.
		/// </value>
		public EndReceiver EndReceiver
		{
			get
			{
				return this.endReceiver;
			}
		}

		/// <summary>
		/// Gets the type of the result.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public abstract PlausibilityResultType Type { get; }

		private readonly EndReceiver endReceiver;
	}
}
