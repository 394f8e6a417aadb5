
/*
 * Base for office receivers, with a factory that picks the concrete type from the reference's
 * interface. A statistic reference gives Statistic and a tax reference gives Tax, tested in that
 * order.
 */
using System;

namespace Quanotra.Brirelio.Model
{
	public abstract class Office : Receiver, IOffice
	{
		public static Office Create(IOfficeReference reference, IOfficeState state)
		{
			var statisticReference = reference as IStatisticReference;
			if (statisticReference != null)
			{
				return new Statistic(statisticReference, state as StatisticState);
			}

			var taxReference = reference as ITaxReference;
			if (taxReference != null)
			{
				return new Tax(taxReference, state as TaxState);
			}

			throw new NotImplementedException();
		}

		public Office(IOfficeReference reference, IOfficeState state) : base(reference, state)
		{ }
		
		/// <summary>
		/// Offices carry no comments, so both comment accessors throw.
		/// </summary>
		public INotifications Comment
		{
			get { throw new NotSupportedException(); }
		}

		public string Comments
		{
			get { throw new NotSupportedException(); }
		}
	}
}
