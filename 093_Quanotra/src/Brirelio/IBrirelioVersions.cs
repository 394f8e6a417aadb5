using System.Collections.Generic;

namespace Quanotra.Brirelio
{
	/// <summary>
	/// A set of Brirelio versions, enumerated in ascending order.
	/// </summary>
	public interface IBrirelioVersions : IEnumerable<BrirelioVersion>
	{
	}
}
