using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// Names an enum member (or, on the enum, its namespaces) per revision, as
	/// "[range:]name[; name...]", for example "4..:Comment" or "..3:(-)"; see <see cref="RString.Parse"/>.
	/// </summary>
	[AttributeUsage (AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = true)]
	public sealed class RTagAttribute : Attribute
	{
		public RTagAttribute(params string[] values)
		{
			this.Values = values;
		}

		public string[] Values
		{
			get;
			private set;
		}

		public IEnumerable<RString> EnumerateRStrings()
		{
			return this.Values.SelectMany (value => RString.Parse (value));
		}
	}
}
