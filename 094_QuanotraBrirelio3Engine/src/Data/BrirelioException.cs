/*
 * Immutable exception that carries a fault code and three notification lists, split into
 * information, warnings and errors. The constructor copies each sequence once into a read-only
 * list, and the getters hand back those stored lists. No message is passed to the base Exception,
 * so Message holds the framework's default text.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	public sealed class BrirelioException : Exception
	{
		public BrirelioException(
			FaultCode code, IEnumerable<Notification> informations, IEnumerable<Notification> warnings,
			IEnumerable<Notification> errors)
		{
			this.code = code;
			// ToList enumerates each argument once and throws if it is null, so callers pass an
			// empty sequence when there are no notifications of a kind.
			this.informations = informations.ToList().AsReadOnly();
			this.warnings = warnings.ToList().AsReadOnly();
			this.errors = errors.ToList().AsReadOnly();
		}

		public FaultCode Code
		{
			get
			{
				return this.code;
			}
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

		/// <summary>
		/// Gets the error notifications.
		/// </summary>
		public ReadOnlyCollection<Notification> Errors
		{
			get
			{
				return this.errors;
			}
		}

		private readonly FaultCode code;
		private readonly ReadOnlyCollection<Notification> informations;
		private readonly ReadOnlyCollection<Notification> warnings;
		private readonly ReadOnlyCollection<Notification> errors;
	}
}
