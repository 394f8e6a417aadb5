/*
 * Tax-at-source end receiver that adds a canton to the base end receiver. It can be built directly
 * or read back from a stream of name/value tuples. GetData writes the base tuples first and the
 * canton tuple last, matching the order in which the tuple constructor reads them. Equals and
 * GetHashCode each add the canton to the base result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class EndReceiverTaxAtSource
		: EndReceiverInstitution
	{
		public EndReceiverTaxAtSource(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
			: base (version, data)
		{
			// The base constructor has already run on the same enumerator, so the canton is read
			// from the tuple that follows the base's own data.
			this.canton = TupleSerialization.ParseEnum<Canton>(data, "End receiver canton");
		}

		public override IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
		{
			// Base tuples come first and the canton last; changing this order would break reading
			// through the tuple constructor.
			return base.GetData(version).Concat(GetSerializationDataHelper(version));
		}

		private IEnumerable<Tuple<string, string>> GetSerializationDataHelper(BrirelioVersion version)
		{
			yield return TupleSerialization.CreateTupleForEnum("End receiver canton", this.Canton);
		}

		public EndReceiverTaxAtSource(Canton canton, string institutionId)
			: base (institutionId)
		{
			this.canton = canton;
		}

		public override EndReceiverType Type
		{
			get
			{
				return EndReceiverType.TaxAtSource;
			}
		}

		public Canton Canton
		{
			get
			{
				return this.canton;
			}
		}

		public override string InstanceName
		{
			get
			{
				return this.Canton.ToString();
			}
		}

		public override bool Equals(Object obj)
		{
			EndReceiverTaxAtSource a = obj as EndReceiverTaxAtSource;

			// && short-circuits, so a.Canton is read only after the null check confirms obj is an
			// EndReceiverTaxAtSource.
			return base.Equals(obj)
				&& (a != null)
				&& (this.Canton == a.Canton);
		}

		public override int GetHashCode()
		{
			// XOR with the canton's hash keeps equal objects at equal hashes, because Equals also
			// requires equal cantons.
			return base.GetHashCode()
				^ this.canton.GetHashCode();
		}

		protected override IEnumerable<string> ToStringAtoms
		{
			get
			{
				foreach (string atom in base.ToStringAtoms)
				{
					yield return atom;
				}

				yield return this.Canton.ToString();
			}
		}

		
		private readonly Canton canton;
	}
}
