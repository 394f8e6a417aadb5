namespace Quanotra.XGen
{
	using System.Collections.Generic;

	/// <summary>
	/// Named data items, enumerated in the order they were added.
	/// </summary>
	public sealed class DataItemCollection : Dictionary<string, DataItem>
	{
	}
}
