/*
 * Immutable description of a failure: a message, a detail text, an optional fault code and three
 * notification lists split by severity. Unlike BrirelioException, the fault code here is nullable,
 * so an error can be reported without one.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	public sealed class Error
	{
		public Error(
			string message, string detail, FaultCode? faultCode,
			IEnumerable<Notification> informations, IEnumerable<Notification> warnings, IEnumerable<Notification> errors)
		{
			this.message = message;
			this.detail = detail;
			// Stored as given, and null stands for an absent code, so readers must test HasValue
			// before using Value.
			this.faultCode = faultCode;
			// Each sequence is copied into a read-only list here, and a null argument makes ToList
			// throw. That is what keeps the getters below from ever returning null.
			this.informations = informations.ToList().AsReadOnly();
			this.warnings = warnings.ToList().AsReadOnly();
			this.errors = errors.ToList().AsReadOnly();
		}

		public string Message
		{
			get
			{
				return this.message;
			}
		}

		public string Detail
		{
			get
			{
				return this.detail;
			}
		}

		public FaultCode? FaultCode
		{
			get
			{
				return this.faultCode;
			}
		}

		/// <summary>
		/// Gets the informational notifications. Never null.
		/// </summary>
		public ReadOnlyCollection<Notification> Informations
		{
			get
			{
				return this.informations;
			}
		}

		/// <summary>
		/// Gets the warning notifications. Never null.
		/// </summary>
		public ReadOnlyCollection<Notification> Warnings
		{
			get
			{
				return this.warnings;
			}
		}

		/// <summary>
		/// Gets the error notifications. Never null.
		/// </summary>
		public ReadOnlyCollection<Notification> Errors
		{
			get
			{
				return this.errors;
			}
		}

		private readonly string message;
		private readonly string detail;
		private readonly FaultCode? faultCode;
		private readonly ReadOnlyCollection<Notification> informations;
		private readonly ReadOnlyCollection<Notification> warnings;
		private readonly ReadOnlyCollection<Notification> errors;
	}
}
