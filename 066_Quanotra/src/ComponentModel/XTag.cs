using System.Linq;
using System.Xml.Linq;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// XML names of revisioned tags.
	/// </summary>
	public static class XTag
	{
		public static XName XName<TEnum>(TEnum value, int revision)
			where TEnum : struct
		{
			return XTag.XName (RTag.Name (value, revision));
		}

		/// <summary>
		/// The name of a tag; a tag with no revision takes the latest one of its value.
		/// </summary>
		public static XName XName<TEnum>(RTag<TEnum> tag)
			where TEnum : struct
		{
			return XTag.XName (RTag.Space<TEnum> ().Names (tag).Single ());
		}

		public static XNamespace XNamespace<TEnum>(int revision)
			where TEnum : struct
		{
			var name = RTag.Space<TEnum> ().NamespaceNames (revision).SingleOrDefault ();
			return System.Xml.Linq.XNamespace.Get (name == null ? string.Empty : name.Value);
		}

		/// <summary>
		/// The value named <paramref name="name"/>, or null when no value has that name.
		/// </summary>
		public static TEnum? TagOrDefault<TEnum>(XName name)
			where TEnum : struct
		{
			var tags = RTag.Space<TEnum> ().Tags (TagName.Get (name.LocalName, name.NamespaceName));
			return tags.Length == 0 ? default (TEnum?) : tags[0].Value;
		}

		private static XName XName(RTagName name)
		{
			return System.Xml.Linq.XName.Get (name.LocalName, name.NamespaceName);
		}
	}
}
