using System;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// A tag name valid over a range of revisions; a null Revision means "no revision given" and
	/// is resolved against a tag space.
	/// </summary>
	public sealed class RTagName : IEquatable<RTagName>
	{
		public RTagName(int revision, TagName name)
			: this (Range.Create (revision), name)
		{
		}

		public RTagName(IRange revision, TagName name)
		{
			this.Revision = revision;
			this.Name     = name;
		}

		public RTagName(IRange revision, RString localName, RString namespaceName)
			: this (revision, localName, namespaceName.Value)
		{
		}

		public RTagName(IRange revision, RString localName, string namespaceName)
			: this (revision, TagName.Get (localName.Value, namespaceName))
		{
		}

		public static implicit operator TagName(RTagName source)
		{
			return source.Name;
		}

		public IRange Revision
		{
			get;
			private set;
		}

		public TagName Name
		{
			get;
			private set;
		}

		public string LocalName
		{
			get { return this.Name.LocalName; }
		}

		public string NamespaceName
		{
			get { return this.Name.NamespaceName; }
		}

		public bool Match(IRange revision)
		{
			return !Range.IsEmpty (this.Revision.Intersect (revision));
		}

		/// <summary>
		/// Only a name with no revision is filled in, using the latest revision of the name.
		/// </summary>
		public RTagName EnsureRevision<TEnum>(RTagSpace<TEnum> space)
			where TEnum : struct
		{
			return this.Revision == null
				? new RTagName (space.LastRevision (this.Name), this.Name)
				: this;
		}

		public override string ToString()
		{
			return string.Format ("{0} : {1}", Range.ToStringSafe (this.Revision), this.Name);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode () ^ Range.GetHashCodeSafe (this.Revision);
		}

		public override bool Equals(object obj)
		{
			return this.Equals (obj as RTagName);
		}

		public bool Equals(RTagName other)
		{
			return other != null && this.Name.Equals (other.Name) && object.Equals (this.Revision, other.Revision);
		}
	}
}
