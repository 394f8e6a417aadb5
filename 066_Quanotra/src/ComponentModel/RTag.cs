using System.Linq;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// Creates revisioned tags and looks them up in the tag space of their enum type.
	/// </summary>
	public static class RTag
	{
		public static RTag<TEnum> Create<TEnum>(TEnum value)
			where TEnum : struct
		{
			return new RTag<TEnum> ((IRange) null, value);
		}

		public static RTag<TEnum> Create<TEnum>(TEnum value, int revision)
			where TEnum : struct
		{
			return new RTag<TEnum> (revision, value);
		}

		public static RTag<TEnum> Create<TEnum>(TEnum value, IRange revision)
			where TEnum : struct
		{
			return new RTag<TEnum> (revision, value);
		}

		/// <summary>
		/// The tag space built from the <see cref="RTagAttribute"/>s of <typeparamref name="TEnum"/>, made once.
		/// </summary>
		public static RTagSpace<TEnum> Space<TEnum>()
			where TEnum : struct
		{
			return Spaces<TEnum>.Instance;
		}

		/// <summary>
		/// The name of <paramref name="value"/> at <paramref name="revision"/>; throws when it has none.
		/// </summary>
		public static RTagName Name<TEnum>(TEnum value, int revision)
			where TEnum : struct
		{
			return RTag.Space<TEnum> ().Names (value, revision).Single ();
		}

		public static bool HasRevision<TEnum>(TEnum value, int revision)
			where TEnum : struct
		{
			return RTag.Space<TEnum> ().Names (value, revision).Any ();
		}

		/// <summary>
		/// The tag of <paramref name="name"/> at its latest revision; throws when no value has it.
		/// </summary>
		public static RTag<TEnum> Tag<TEnum>(TagName name)
			where TEnum : struct
		{
			return RTag.Space<TEnum> ().Tags (name).First ();
		}

		private static class Spaces<TEnum>
			where TEnum : struct
		{
			public static readonly RTagSpace<TEnum> Instance = new RTagSpace<TEnum> ();
		}
	}
}
