/*
 * An IssuerInfo event carrying only a database port, set once through the constructor.
 */
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Api.Implementation.Responses
{
	internal sealed class IssuerInfoEvent : Event
	{
		public IssuerInfoEvent(int databasePort) :
			base(EventTypes.IssuerInfo)
		{
			this.DatabasePort = databasePort;
		}

		public int DatabasePort { get; }
	}
}
