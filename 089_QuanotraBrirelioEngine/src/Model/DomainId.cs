/*
 * Names a fixed set of domains as value objects, each wrapping one SdTag. Every static property
 * builds a fresh instance, so identity never matters: equality, hashing and ToString all go
 * through the tag. The groups nest: Institutions extends Insurances with TaxAtSource, and All
 * appends Offices. The Is… checks test membership in those sequences using the same tag equality.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Brirelio.Model
{
	public class DomainId : System.IEquatable<DomainId>
	{
		private DomainId(SdTag tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// Each getter allocates a new DomainId per call, so compare with == or Equals, never by
		/// reference.
		/// </summary>
		public static DomainId AhvAvs
		{
			get
			{
				return new DomainId (SdTag.AhvAvs);
			}
		}

		public static DomainId BvgLpp
		{
			get
			{
				return new DomainId (SdTag.BvgLpp);
			}
		}

		public static DomainId FakCaf
		{
			get
			{
				return new DomainId (SdTag.FakCaf);
			}
		}

		public static DomainId KtgAmc
		{
			get
			{
				return new DomainId (SdTag.KtgAmc);
			}
		}

		public static DomainId UvgLaa
		{
			get
			{
				return new DomainId (SdTag.UvgLaa);
			}
		}

		public static DomainId UvgLaaSuva
		{
			get
			{
				return new DomainId (SdTag.UvgLaaSuva);
			}
		}

		public static DomainId UvgzLaac
		{
			get
			{
				return new DomainId (SdTag.UvgzLaac);
			}
		}

		public static DomainId TaxAtSource
		{
			get
			{
				return new DomainId (SdTag.TaxAtSource);
			}
		}

		public static DomainId Tax
		{
			get
			{
				return new DomainId (SdTag.Tax);
			}
		}

		public static DomainId Statistic
		{
			get
			{
				return new DomainId (SdTag.Statistic);
			}
		}

		public static IEnumerable<DomainId> Insurances
		{
			get
			{
				yield return DomainId.AhvAvs;
				yield return DomainId.BvgLpp;
				yield return DomainId.FakCaf;
				yield return DomainId.KtgAmc;
				yield return DomainId.UvgLaa;
				yield return DomainId.UvgLaaSuva;
				yield return DomainId.UvgzLaac;
			}
		}

		/// <summary>
		/// Yields the seven insurances in order, then TaxAtSource, giving eight ids.
		/// </summary>
		public static IEnumerable<DomainId> Institutions
		{
			get
			{
				foreach (var insurance in DomainId.Insurances)
				{
					yield return insurance;
				}
				yield return DomainId.TaxAtSource;
			}
		}

		public static IEnumerable<DomainId> Offices
		{
			get
			{
				yield return DomainId.Tax;
				yield return DomainId.Statistic;
			}
		}

		/// <summary>
		/// Ten ids: the eight institutions followed by Tax and Statistic.
		/// </summary>
		public static IEnumerable<DomainId> All
		{
			get
			{
				return DomainId.Institutions.Concat (DomainId.Offices);
			}
		}

		public static implicit operator SdTag(DomainId source)
		{
			return source.tag;
		}

		/// <summary>
		/// The static object.Equals handles null on either side before calling the overridden
		/// Equals, so two nulls compare equal and a null never matches an instance.
		/// </summary>
		public static bool operator== (DomainId id1, DomainId id2)
		{
			return object.Equals (id1, id2);
		}

		public static bool operator!= (DomainId id1, DomainId id2)
		{
			return !object.Equals (id1, id2);
		}

		/// <summary>
		/// Contains falls back on the IEquatable Equals, so a fresh instance is found by its tag;
		/// each call re-runs the iterator.
		/// </summary>
		public bool IsInsurance
		{
			get
			{
				return DomainId.Insurances.Contains (this);
			}
		}

		public bool IsInstitution
		{
			get
			{
				return DomainId.Institutions.Contains (this);
			}
		}

		public bool IsOffice
		{
			get
			{
				return DomainId.Offices.Contains (this);
			}
		}


		public override int GetHashCode()
		{
			return this.tag.GetHashCode ();
		}

		public override string ToString()
		{
			return this.tag.ToString ();
		}

		public sealed override bool Equals(object obj)
		{
			return this.Equals (obj as DomainId);
		}

		/// <summary>
		/// The != here resolves to the operator above, which answers true for null without calling
		/// back into this method.
		/// </summary>
		public bool Equals(DomainId other)
		{
			return (other != null) && (this.tag == other.tag);
		}

		private readonly SdTag tag;
	}
}
