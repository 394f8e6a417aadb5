/*
 * Immutable name value made of a local name and a namespace that is never null, compared by value.
 * Instances come only from the Get factories. ToString puts a non-empty namespace in braces before
 * the local name, as in {ns}item.
 */
using System;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// A tag name: a local name in a namespace (empty when there is none).
	/// </summary>
	public sealed class TagName : IEquatable<TagName>
	{
		private TagName(string localName, string namespaceName)
		{
			this.LocalName     = localName;
			// Null becomes empty, so Equals, GetHashCode and ToString never see a null namespace,
			// and Get("a", null) equals Get("a").
			this.NamespaceName = namespaceName ?? string.Empty;
		}

		public string LocalName
		{
			get;
			private set;
		}

		public string NamespaceName
		{
			get;
			private set;
		}

		public static TagName Get(string localName)
		{
			return new TagName (localName, string.Empty);
		}

		public static TagName Get(string localName, string namespaceName)
		{
			return new TagName (localName, namespaceName);
		}

		public override string ToString()
		{
			return this.NamespaceName.Length == 0
				? this.LocalName
				: "{" + this.NamespaceName + "}" + this.LocalName;
		}

		public override int GetHashCode()
		{
			return this.LocalName.GetHashCode () ^ this.NamespaceName.GetHashCode ();
		}

		public override bool Equals(object obj)
		{
			return this.Equals (obj as TagName);
		}

		public bool Equals(TagName other)
		{
			return other != null && this.LocalName == other.LocalName && this.NamespaceName == other.NamespaceName;
		}
	}
}
