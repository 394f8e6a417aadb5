namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Represents an individual notification.
	/// </summary>
	public interface INotification : ISdModel
	{
		/// <summary>
		/// Gets the quality level of this notification.
		/// </summary>
		QualityLevel QualityLevel
		{
			get;
		}
		
		/// <summary>
		/// Gets an error code for a list of possible errors. This is currently only used
		/// by the acceptance quality level. The value is currently undocumented.
		/// </summary>
		decimal DescriptionCode
		{
			// A decimal code that is used only for acceptance-level notifications.
			get;
		}
		
		/// <summary>
		/// Gets the notification description, which allows the recipient to gain useful
		/// information about a validity, plausibility or acceptance problem. This is especially
		/// useful for acceptance information since a company can not do much about an description
		/// code.
		/// </summary>
		string Description
		{
			get;
		}
	}
}
