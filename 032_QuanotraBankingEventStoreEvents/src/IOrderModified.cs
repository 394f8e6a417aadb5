/*
 * Read-only event contract describing a change to an order. Several of its settings are nullable
 * value types, so an event can leave them without a value.
 */
using Quanotra.Banking.Model.Payment;

using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderModified : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}


		DateTime					Date
		{
			get;
		}

		string						Title
		{
			get;
		}

		string						Description
		{
			get;
		}
		
		TransmissionStatus?			Status
		{
			get;
		}

		bool?						IsArchived
		{
			get;
		}
		
		/// <summary>
		/// Unlike the nullable flags around it, IbanAccountId is a plain Guid, so it always carries
		/// a value.
		/// </summary>
		Guid						IbanAccountId
		{
			get;
		}
		
		bool?						IsSalary
		{
			get;
		}
		
		bool?						BatchBooking
		{
			get;
		}

		AdviceMode?					AdviceMode
		{
			get;
		}

		IsoSpecifications?			IsoSpecifications
		{
			get;
		}

		string						ChargeBearer
		{
			get;
		}

		bool?						ExpressExecution
		{
			get;
		}
	}
}
