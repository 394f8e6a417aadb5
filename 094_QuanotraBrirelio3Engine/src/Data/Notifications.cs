namespace Quanotra.Brirelio3.Engine.Data
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	/// <summary>
	/// Informational and warning messages only; errors are carried separately by Error and
	/// BrirelioException.
	/// </summary>
	public sealed class Notifications
	{
		public Notifications(IEnumerable<Notification> informations, IEnumerable<Notification> warnings)
		{
			// The inputs are copied into read-only lists; a null sequence throws here, so pass
			// empty sequences instead.
			this.informations = informations.ToList().AsReadOnly();
			this.warnings = warnings.ToList().AsReadOnly();
		}

		/// <summary>
		/// Gets the informational notifications.
		/// </summary>
		public ReadOnlyCollection<Notification> Informations
		{
			get
			{
				return this.informations;
			}
		}

		/// <summary>
		/// Gets the warning notifications.
		/// </summary>
		public ReadOnlyCollection<Notification> Warnings
		{
			get
			{
				return this.warnings;
			}
		}

		private readonly ReadOnlyCollection<Notification> informations;
		private readonly ReadOnlyCollection<Notification> warnings;
	}
}
