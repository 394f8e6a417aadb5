/*
 * Immutable copy of an error reported in a model result. It holds the end-user message, the detail
 * text, an optional fault code and three read-only notification lists. FromModel fills the code
 * and lists from the fault state only when both the fault information and its state are present.
 * Otherwise the code is null and all three lists are empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class Error
	{
		public Error(string message, string detail, FaultCode? faultCode, IEnumerable<INotification> informations, IEnumerable<INotification> warnings, IEnumerable<INotification> errors)
		{
			this.message = message;
			this.detail = detail;
			this.faultCode = faultCode;
			// Each sequence is copied into a new list, so later changes to the caller's sequence
			// do not show through. A null sequence makes ToList throw here.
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

		public ReadOnlyCollection<INotification> Informations
		{
			get
			{
				return this.informations;
			}
		}

		public ReadOnlyCollection<INotification> Warnings
		{
			get
			{
				return this.warnings;
			}
		}

		public ReadOnlyCollection<INotification> Errors
		{
			get
			{
				return this.errors;
			}
		}



		public static Error FromModel(IError source)
		{
			var fault = source.FaultInformation;
			// Both the fault information and its state must be non-null before their fields are
			// read.
			if (fault != null)
			{
				var state = fault.FaultState;
				if (state != null)
				{
					return new Error(source.EndUserInformation, source.DetailInformation, state.Code, state.Info, state.Warning, state.Error);
				}
			}

			// A missing fault and a missing state lead to the same fallback, so callers cannot
			// tell the two cases apart. Message and detail are still copied from the source.
			return new Error(source.EndUserInformation, source.DetailInformation, null, Enumerable.Empty<INotification>(), Enumerable.Empty<INotification>(), Enumerable.Empty<INotification>());
		}



		
		private readonly string message;
		private readonly string detail;
		private readonly FaultCode? faultCode;
		private readonly ReadOnlyCollection<INotification> informations;
		private readonly ReadOnlyCollection<INotification> warnings;
		private readonly ReadOnlyCollection<INotification> errors;
	}

}
