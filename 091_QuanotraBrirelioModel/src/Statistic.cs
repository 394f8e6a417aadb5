

/*
 * Office for statistics with no members of its own; Office.Create builds it.
 */
namespace Quanotra.Brirelio.Model
{
	public class Statistic : Office, IStatisticReference
	{
		public Statistic(IStatisticReference reference, StatisticState state) : base(reference, state)
		{ }
	}
}
