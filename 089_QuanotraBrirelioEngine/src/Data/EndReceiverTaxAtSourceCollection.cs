/*
 * Collection of tax-at-source end receivers. Its three constructors hand a tuple stream, an array
 * or a sequence unchanged to the base EndReceiverCollection. It reports GroupedTaxAtSource as its
 * type, unlike the single receiver's TaxAtSource.
 */
using System;
using System.Collections.Generic;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class EndReceiverTaxAtSourceCollection
		: EndReceiverCollection<EndReceiverTaxAtSource>
	{
		public EndReceiverTaxAtSourceCollection(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
			: base (version, data)
		{
		}

		public EndReceiverTaxAtSourceCollection(params EndReceiverTaxAtSource[] receivers)
			: base (receivers)
		{
		}

		public EndReceiverTaxAtSourceCollection(IEnumerable<EndReceiverTaxAtSource> receivers)
			: base (receivers)
		{
		}

		public override EndReceiverType Type
		{
			get
			{
				return EndReceiverType.GroupedTaxAtSource;
			}
		}
	}



}
