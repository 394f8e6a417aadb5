namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This interfaces is the contract specifying how to actually access the plausiblity status if it
	/// is present.
	/// </summary>
	public interface IPlausibilityStatusChoice
	{
		IPlausibilityDelayed Delayed
		{
			get;
		}

		IPlausibilityIgnored Ignored
		{
			get;
		}

		IPlausibilityProcessing Processing
		{
			get;
		}
		
		IPlausibilitySuccess Success
		{
			get;
		}

		IPlausibilityError Error
		{
			get;
		}

		/// <summary>
		/// The common status, whichever specific choice is present.
		/// </summary>
		IPlausibilityStatus Status
		{
			get;
		}
	}
}
