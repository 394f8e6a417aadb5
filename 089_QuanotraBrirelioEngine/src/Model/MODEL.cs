/*
 * Wraps a versioned Brirelio XML element in typed models. XModel holds one root XElement and its
 * BrirelioVersion, and turns Sd, Sdc and Sdst tag enums into versioned XNames through XmlTag.
 * Subclasses use its protected helpers to read, set, insert, replace and toggle child elements of
 * that root, placing new ones after the tags their Ordered lists name first. Equality is the
 * identity of the wrapped root. EmptyModel refuses every XML property and equals only itself.
 * XService keeps an XDocument around the root, sends it as a request to a BrirelioWebService and
 * parses the reply.
 */
using Quanotra;
using Quanotra.Common.Support.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public interface IModel
	{
		BrirelioVersion	 Version
		{ get; }

		XElement		 Root
		{ get; }

		SdTag			 RootSdTag
		{ get; }

		SdcTag			 RootSdcTag
		{ get; }

		SdstTag			 RootSdstTag
		{ get; }

		String			 ToString(IIndent indent);
	}

	/// <summary>
	/// Base for models that read and edit one live XElement in place; every edit through the
	/// helpers below changes the tree any other holder of the root also sees.
	/// </summary>
	public abstract class XModel : IModel, IEquatable<IModel>
	{
		protected XModel(BrirelioVersion version, SdTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		protected XModel(BrirelioVersion version, SdcTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		protected XModel(BrirelioVersion version, SdstTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		/// <summary>
		/// The version is read from the root itself, so the element must already carry the
		/// namespace XmlNamespaces.Version understands.
		/// </summary>
		protected XModel(XElement root)
			: this(root, XmlNamespaces.Version(root))
		{ }

		protected XModel(XElement root, BrirelioVersion version)
		{
			ExceptionThrower.ThrowIfNull(root, "root");

			this.root = root;
			this.version = version;
		}


		/// <summary>
		/// Model with no XML behind it: every XML property throws NotSupportedException, ToString
		/// yields an empty string, and equality and hashing both go by reference, so each instance
		/// equals only itself.
		/// </summary>
		public abstract class EmptyModel : IModel, IEquatable<IModel>
		{
			protected EmptyModel()
			{
			}

			public BrirelioVersion Version
			{ get { throw new NotSupportedException(); } }

			public XElement Root
			{ get { throw new NotSupportedException(); } }

			public SdTag RootSdTag
			{ get { throw new NotSupportedException(); } }

			public SdcTag RootSdcTag
			{ get { throw new NotSupportedException(); } }

			public SdstTag RootSdstTag
			{ get { throw new NotSupportedException(); } }

			public String ToString(IIndent indent)
			{
				return String.Empty;
			}

			public override Int32 GetHashCode()
			{
				return base.GetHashCode();
			}

			public sealed override Boolean Equals(Object obj)
			{
				return Object.ReferenceEquals(this, obj);
			}

			public Boolean Equals(IModel other)
			{
				return Object.ReferenceEquals(this, other);
			}

		}

		/// <summary>
		/// Hands out the wrapped element itself, not a copy; a null model converts to null.
		/// </summary>
		public static implicit operator XElement(XModel model)
		{
			return model != null ? model.root : null;
		}


		[Conditional("DEBUG")]
		public virtual void AssertValid()
		{
		}

		/// <summary>
		/// Deep copy of the root, so edits to the result leave the model untouched.
		/// </summary>
		public XElement CloneRoot()
		{
			return new XElement(this.Root);
		}

		/// <summary>
		/// Deep copy renamed to the tag's name under this model's version, e.g. for reusing the
		/// same content under another element name.
		/// </summary>
		public XElement CopyRoot(SdTag toTag)
		{
			return this.CloneRoot(this.ToXName(toTag));
		}

		public XElement CopyRoot(SdcTag toTag)
		{
			return this.CloneRoot(this.ToXName(toTag));
		}

		public XElement CopyRoot(SdstTag toTag)
		{
			return this.CloneRoot(this.ToXName(toTag));
		}

		/// <summary>
		/// Hashes the root's reference, which matches Equals comparing roots by reference, since
		/// XElement keeps object equality.
		/// </summary>
		public override Int32 GetHashCode()
		{
			return this.Root.GetHashCode();
		}

		public sealed override Boolean Equals(Object obj)
		{
			return this.Equals(obj as IModel);
		}

		public override String ToString()
		{
			return this.ToString(Indent.Zero);
		}

		public BrirelioVersion Version
		{
			get { return this.version; }
		}

		public XElement Root
		{
			get { return this.root; }
		}

		/// <summary>
		/// Throws InvalidOperationException from Nullable.Value when the root's name does not map
		/// to any SdTag; the Sdc and Sdst variants behave the same way.
		/// </summary>
		public SdTag RootSdTag
		{
			get { return XmlTag.SdTag(this.Root.Name).Value; }
		}

		public SdcTag RootSdcTag
		{
			get { return XmlTag.SdcTag(this.Root.Name).Value; }	
		}

		public SdstTag RootSdstTag
		{
			get { return XmlTag.SdstTag(this.Root.Name).Value; }	
		}

		public String ToString(IIndent indent)
		{
			return indent.Join(this.ToStringAtoms(indent));
		}

		/// <summary>
		/// Two models are equal only when they wrap the very same XElement instance; an EmptyModel
		/// never equals an XModel, matching EmptyModel's own reference check.
		/// </summary>
		public virtual Boolean Equals(IModel other)
		{
			return other != null && !(other is EmptyModel) && Object.Equals(this.Root, other.Root);
		}



		/// <summary>
		/// Use inside a using block: construction may attach the root to a fresh document, and
		/// Dispose undoes that.
		/// </summary>
		public class XDocumentConverter : IDisposable
		{
			public XDocumentConverter(XModel model)
			{
				this.model = model;

				var root = model.Root;

				// XElement.Parent is null for a document's top element, so only an element nested
				// under another element is refused here.
				if (root.Parent != null)
				{
					throw new InvalidOperationException("Cannot convert non root element to XDocument");
				}

				// A root that already heads its own document is used in place. Otherwise this
				// attaches the model's root to a new document, so the root's Parent becomes the
				// document until Dispose detaches it.
				this.ownsDocument = root.Document == null;
				this.document = this.ownsDocument ? new XDocument(root) : root.Document;
			}

			public static implicit operator XDocument(XDocumentConverter source)
			{
				return source.document;
			}

			public XDocument Document
			{
				get { return this.document; }
			}

			public void Dispose()
			{
				// move root out of the document when disposing
				
				if (this.ownsDocument)
				{
					this.model.Root.Remove();
				}
			}

			private readonly XModel model;
			private readonly XDocument document;
			private readonly Boolean ownsDocument;
		}

		/// <summary>
		/// Null means no new value, so it never counts as a change; e.g. actual 5, new 5 gives
		/// false, actual null, new "x" gives true.
		/// </summary>
		protected static Boolean WillCauseChange<T>(T actualValue, T newValue)
		{
			return 
				newValue != null
				&& !Object.Equals(actualValue, newValue);
		}

		/// <summary>
		/// Local names of all allowed root tags, Sd first, then Sdc, then Sdst, used in error
		/// messages.
		/// </summary>
		protected IEnumerable<String> AllowedRootTagLocalNames
		{
			get
			{
				return this.AllowedSdRootTags.Select(t => XmlTag.LocalName(t, this.Version))
					.Concat(this.AllowedSdcRootTags.Select(t => XmlTag.LocalName(t, this.Version))
						.Concat(this.AllowedSdstRootTags.Select(t => XmlTag.LocalName(t, this.Version))));
			}
		}

		/// <summary>
		/// Subclasses override these lists; all default to empty.
		/// </summary>
		protected virtual IEnumerable<SdTag> AllowedSdRootTags
		{
			get { return Enumerable.Empty<SdTag>(); }
		}

		protected virtual IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { return Enumerable.Empty<SdcTag>(); }
		}

		protected virtual IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get { return Enumerable.Empty<SdstTag>(); }
		}

		protected virtual IEnumerable<SdTag> OrderedSdTags
		{
			get { return Enumerable.Empty<SdTag>(); }
		}

		protected virtual IEnumerable<SdcTag> OrderedSdcTags
		{
			get { return Enumerable.Empty<SdcTag>(); }
		}

		protected virtual IEnumerable<SdstTag> OrderedSdstTags
		{
			get { return Enumerable.Empty<SdstTag>(); }
		}

		/// <summary>
		/// Tags listed before the given one in the ordered list; TakeWhile stops at the first
		/// match, so a tag missing from the list yields the whole list, and the empty default
		/// yields nothing.
		/// </summary>
		private IEnumerable<SdTag> TagsBefore(SdTag tag)
		{
			return this.OrderedSdTags.TakeWhile(t => t != tag);
		}

		private IEnumerable<SdcTag> TagsBefore(SdcTag tag)
		{
			return this.OrderedSdcTags.TakeWhile(t => t != tag);
		}

		private IEnumerable<SdstTag> TagsBefore(SdstTag tag)
		{
			return this.OrderedSdstTags.TakeWhile(t => t != tag);
		}

		protected virtual IEnumerable<String> ToStringAtoms(IIndent indent)
		{
			return this.Root.ToStringAtoms(indent);
		}

		protected XName ToXName(SdTag tag)
		{
			return XmlTag.XName(tag, this.Version);
		}

		protected XName ToXName(SdcTag tag)
		{
			return XmlTag.XName(tag, this.Version);
		}

		protected XName ToXName(SdstTag tag)
		{
			return XmlTag.XName(tag, this.Version);
		}

		protected XName ToXName(SdAttribute attr)
		{
			return XmlTag.XName(attr, this.Version);
		}

		/// <summary>
		/// Returns null before building a name when the tag does not exist in this model's version,
		/// so callers cannot tell an unsupported tag from an absent one; only the first matching
		/// child is returned.
		/// </summary>
		protected XElement Element(SdTag tag)
		{
			if (!XmlTag.HasVersion(tag, this.Version))
			{
				return null;
			}

			return this.Root.Element(this.ToXName(tag));
		}

		protected XElement Element(SdcTag tag)
		{
			if (!XmlTag.HasVersion(tag, this.Version))
			{
				return null;
			}

			return this.Root.Element(this.ToXName(tag));
		}

		protected XElement Element(SdstTag tag)
		{
			if (!XmlTag.HasVersion(tag, this.Version))
			{
				return null;
			}

			return this.Root.Element(this.ToXName(tag));
		}

		protected XAttribute Attribute(SdAttribute attr)
		{
			return this.Root.Attribute(this.ToXName(attr));
		}

		protected IEnumerable<XElement> Elements(SdTag tag)
		{
			return this.Root.Elements(this.ToXName(tag));
		}

		protected IEnumerable<XElement> Elements(SdcTag tag)
		{
			return this.Root.Elements(this.ToXName(tag));
		}

		protected IEnumerable<XElement> Elements(SdstTag tag)
		{
			return this.Root.Elements(this.ToXName(tag));
		}

		/// <summary>
		/// A null value or a tag this version lacks is ignored, so null cannot clear an element. A
		/// missing element is created first and placed via AddAfter with the names of every tag
		/// ordered before it.
		/// </summary>
		protected void SetValue(SdTag tag, object value)
		{
			if (value == null || !XmlTag.HasVersion(tag, this.version))
			{
				return;
			}

			var element = this.Element(tag);

			if (element == null)
			{
				element = new XElement(ToXName(tag));

				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}

			// XElement.SetValue replaces the element's whole content with the value's text.
			element.SetValue(value);
		}

		protected void SetValue(SdcTag tag, object value)
		{
			if (value == null || !XmlTag.HasVersion(tag, this.version))
			{
				return;
			}

			var element = this.Element(tag);

			if (element == null)
			{
				element = new XElement(this.ToXName(tag));

				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}

			element.SetValue(value);
		}

		protected void SetValue(SdstTag tag, object value)
		{
			if (value == null || !XmlTag.HasVersion(tag, this.version))
			{
				return;
			}

			var element = this.Element(tag);

			if (element == null)
			{
				element = new XElement(this.ToXName(tag));

				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}

			element.SetValue(value);
		}

		/// <summary>
		/// Guarded form of ForceElement: a null element or a tag this version lacks leaves the root
		/// unchanged.
		/// </summary>
		protected void SetElement(SdTag tag, XElement element)
		{
			if (element != null && XmlTag.HasVersion(tag, this.version))
			{
				this.ForceElement(tag, element);
			}
		}

		protected void SetElement(SdcTag tag, XElement element)
		{
			if (element != null && XmlTag.HasVersion(tag, this.version))
			{
				this.ForceElement(tag, element);
			}
		}

		protected void SetElement(SdstTag tag, XElement element)
		{
			if (element != null && XmlTag.HasVersion(tag, this.version))
			{
				this.ForceElement(tag, element);
			}
		}

		/// <summary>
		/// Unlike SetElement this does no null or version check, so callers must pass a usable
		/// element.
		/// </summary>
		protected void ForceElement(SdTag tag, XElement element)
		{
			var existing = this.Element(tag);

			// Reference check only; an equal but distinct subtree still goes through replacement.
			if (existing == element) // could be that identical subtree is already set
			{
				return;
			}

			if (existing == null)
			{
				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}
			else
			{
				// Swaps the first child with this tag for the given element in the same position.
				existing.ReplaceWith(element);
			}
		}

		protected void ForceElement(SdcTag tag, XElement element)
		{
			var existing = this.Element(tag);

			if (existing == element) // could be that identical subtree is already set
			{
				return;
			}

			if (existing == null)
			{
				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}
			else
			{
				existing.ReplaceWith(element);
			}
		}

		protected void ForceElement(SdstTag tag, XElement element)
		{
			var existing = this.Element(tag);

			if (existing == element) // could be that identical subtree is already set
			{
				return;
			}

			if (existing == null)
			{
				this.Root.AddAfter(element, this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
			}
			else
			{
				existing.ReplaceWith(element);
			}
		}

		/// <summary>
		/// Null means leave as is; true adds an empty element only when none exists, false removes
		/// just the first matching child, so duplicates would survive.
		/// </summary>
		protected void ToggleElement(SdTag tag, Boolean? on)
		{
			if (on == null) return;

			var existing = this.Element(tag);

			if (on.Value)
			{
				if (existing == null)
				{
					this.Root.AddAfter(new XElement(this.ToXName(tag)), this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
				}
			}
			else
			{
				if (existing != null)
				{
					existing.Remove();
				}
			}
		}

		protected void ToggleElement(SdcTag tag, Boolean? on)
		{
			if (on == null) return;

			var existing = this.Element(tag);

			if (on.Value)
			{
				if (existing == null)
				{
					this.Root.AddAfter(new XElement(this.ToXName(tag)), this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
				}
			}
			else
			{
				if (existing != null)
				{
					existing.Remove();
				}
			}
		}

		protected void ToggleElement(SdstTag tag, Boolean? on)
		{
			if (on == null) return;

			var existing = this.Element(tag);

			if (on.Value)
			{
				if (existing == null)
				{
					this.Root.AddAfter(new XElement(this.ToXName(tag)), this.TagsBefore(tag).Select(t => this.ToXName(t)).ToArray());
				}
			}
			else
			{
				if (existing != null)
				{
					existing.Remove();
				}
			}
		}

		protected Exception PropertyNotAvailableException(SdTag tag)
		{
			return this.PropertyNotAvailableException(tag.ToString());
		}

		protected Exception PropertyNotAvailableException(SdcTag tag)
		{
			return this.PropertyNotAvailableException(tag.ToString());
		}

		protected Exception PropertyNotAvailableException(SdstTag tag)
		{
			return this.PropertyNotAvailableException(tag.ToString());
		}

		/// <summary>
		/// Throws InvalidOperationException itself, naming the tag, the allowed root names and the
		/// version, so the call never returns to its caller.
		/// </summary>
		private Exception PropertyNotAvailableException(String propertyName)
		{
			throw new InvalidOperationException(String.Format("'{0}' tag not supported in '{1}' under Brirelio {2}", propertyName, String.Join(", ", this.AllowedRootTagLocalNames), this.Version));
		}

		protected Exception PropertyException(SdTag tag)
		{
			return this.PropertyException(tag.ToString());
		}

		protected Exception PropertyException(SdcTag tag)
		{
			return this.PropertyException(tag.ToString());
		}

		protected Exception PropertyException(SdstTag tag)
		{
			return this.PropertyException(tag.ToString());
		}

		/// <summary>
		/// Throws a plain Exception naming the tag that could not be read.
		/// </summary>
		private Exception PropertyException(String propertyName)
		{
			throw new Exception(String.Format("Error reading '{0}'", propertyName));
		}

		/// <summary>
		/// A missing element, or a tag this version lacks, yields Notifications.Empty rather than
		/// null.
		/// </summary>
		protected INotifications GetNotifications(SdTag tag)
		{
			var element = this.Element(tag);

			return element == null ? Notifications.Empty : new SdNotifications(element, this.Version);
		}

		protected INotifications GetNotifications(SdcTag tag)
		{
			var element = this.Element(tag);

			return element == null ? Notifications.Empty : new SdcNotifications(element, this.Version);
		}

		/// <summary>
		/// Members marked Conditional("DEBUG") are dropped with their argument evaluation outside
		/// DEBUG builds.
		/// </summary>
		[Conditional("DEBUG")]
		protected void AssertValid(XModel value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid<T>(IEnumerable<T> value) where T : IModel
		{
			// OfType skips nulls and items that are not XModel.
			foreach (XModel item in value.OfType<XModel>())
			{
			}
		}

		[Conditional("DEBUG")]
		protected void AssertValid(String value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid(IEnumerable<String> value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertNotEmpty(String value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertNoEmptyStrings(IEnumerable<String> value)
		{
			foreach (string item in value)
			{
			}
		}
		
		[Conditional("DEBUG")]
		protected void AssertValid(Boolean value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid(Boolean? value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid(Decimal? value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid(DateTime? value)
		{
		}

		[Conditional("DEBUG")]
		protected void AssertValid(Enum value)
		{
		}



		/// <summary>
		/// Accepts the root when its name maps to an allowed tag of any family, checked Sd, then
		/// Sdc, then Sdst. With the default empty lists every root fails and ArgumentException is
		/// thrown.
		/// </summary>
		[Conditional("DEBUG")]
		private void ValidateRootTag()
		{
			var sdroot = XmlTag.SdTag(this.Root.Name);

			if (sdroot != null && this.AllowedSdRootTags.Contains(sdroot.Value))
			{
				return;
			}

			var sdcroot = XmlTag.SdcTag(this.Root.Name);

			if (sdcroot != null && this.AllowedSdcRootTags.Contains(sdcroot.Value))
			{
				return;
			}

			var sdstroot = XmlTag.SdstTag(this.Root.Name);

			if (sdstroot != null && this.AllowedSdstRootTags.Contains(sdstroot.Value))
			{
				return;
			}
			
			throw new ArgumentException(String.Format("Invalid root tag : expected {0}, actual {1}", String.Join(", ", this.AllowedSdRootTags.Select(t => t.ToString())), this.Root.Name.LocalName));
		}

		/// <summary>
		/// Copies the whole subtree first and renames only the copy.
		/// </summary>
		private XElement CloneRoot(XName cloneName)
		{
			var clone = new XElement(Root) { Name = cloneName };

			return clone;
		}

		/// <summary>
		/// Indent.None maps to unformatted output; any other indent keeps the default formatting.
		/// </summary>
		private SaveOptions GetSaveOptions(IIndent indent)
		{
			return
				indent == Indent.None ?
				SaveOptions.DisableFormatting :
				SaveOptions.None;
		}

		/// <summary>
		/// The live element every helper reads and writes; never reassigned after construction.
		/// </summary>
		private readonly XElement root;
		private readonly BrirelioVersion version;
	}

	/// <summary>
	/// Model that owns an XDocument around its root and can round-trip it through a web service
	/// call.
	/// </summary>
	public abstract class XService : XModel
	{
		protected XService(BrirelioVersion version, SdTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		protected XService(BrirelioVersion version, SdcTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		protected XService(BrirelioVersion version, SdstTag tag)
			: this(new XElement(XmlTag.XName(tag, version)))
		{ }

		private XService(XElement root)
			: this(root, XmlNamespaces.Version(root))
		{ }

		/// <summary>
		/// Wraps the root in a new XDocument; an element that sits under another element is refused
		/// first.
		/// </summary>
		private XService(XElement root, BrirelioVersion version)
			: base(root, version)
		{
			var parent = root.Parent;

			if (parent != null)
			{
				throw new InvalidOperationException("Cannot convert non root element to XDocument");
			}

			this.document = new XDocument(root);
		}

		/// <summary>
		/// The version comes from the document's root element, which then becomes this model's
		/// root.
		/// </summary>
		protected XService(XDocument document)
			: this(document, XmlNamespaces.Version(document.Root))
		{ }

		protected XService(XDocument document, BrirelioVersion version)
			: base(document.Root, version)
		{
			this.document = document;
		}

		public XDocument Document
		{
			get { return this.document; }
		}

		/// <summary>
		/// Whole document as one unformatted string, which is what GetResponseDocument sends.
		/// </summary>
		public String AsRequest()
		{
			return this.Document.ToString(SaveOptions.DisableFormatting);
		}

		public XDocument CloneDocument()
		{
			return new XDocument(this.Document);
		}

		/// <summary>
		/// Supplied by each subclass to wrap a document, such as a parsed response, in the matching
		/// service model.
		/// </summary>
		public abstract Func<XDocument, XService> Factory
		{
			get;
		}

		/// <summary>
		/// Sends this document as a request string and parses the returned string; a reply that is
		/// not well-formed XML makes XDocument.Parse throw.
		/// </summary>
		protected XDocument GetResponseDocument(BrirelioWebService webService)
		{
			var response = webService.Call(this.AsRequest());

			return XDocument.Parse(response);
		}

		private readonly XDocument document;
	}
}
