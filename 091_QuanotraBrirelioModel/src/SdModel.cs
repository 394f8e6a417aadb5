/*
 * Base for typed views over one XML element: each model holds a root XElement and the
 * BrirelioVersion that decides which tag names exist. Subclasses declare which root tags they
 * accept, which AssertValid checks in DEBUG builds, and the order of their children. Getters read
 * children through Element and Attribute. Setters insert or replace children through SetValue,
 * SetElement, ForceElement and ToggleElement, which place a new child after the tags listed before
 * it in the Ordered lists. The root is never copied, so edits made through these members, the
 * implicit XElement conversion or XDocumentConverter all change the same tree.
 */
using Quanotra.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

using static Quanotra.XExtensions;

namespace Quanotra.Brirelio.Model
{
    public abstract class SdModel : ISdModel
    {
        /// <summary>
        /// Returns the wrapped root itself, not a copy, so changes made through the XElement show
        /// up in the model. A null model converts to null.
        /// </summary>
        public static implicit operator XElement(SdModel model) => model == null ? null : model.root;
        /// <summary>
        /// Each of these builds a new, parentless element named for the tag in the given version.
        /// The chained constructor then reads the version back from that element with
        /// root.Version() instead of using the argument.
        /// </summary>
        protected SdModel(BrirelioVersion version, SdTag tag) : this(new XElement(tag.XName(version))) {}
        protected SdModel(BrirelioVersion version, SdcTag tag) : this(new XElement(tag.XName(version))) {}
        protected SdModel(BrirelioVersion version, SdstTag tag) : this(new XElement(tag.XName(version))) {}

        /// <summary>
        /// Takes the version from the element itself; the null check on root happens in the
        /// constructor this chains to.
        /// </summary>
        protected SdModel(XElement root) : this(root, root.Version()) { }

        protected SdModel(XElement root, BrirelioVersion version)
        {
            Contract.ThrowIfNull(root, "root");
            this.root = root;
            this.version = version;
        }

        public BrirelioVersion Version => version;
        public XElement Root => root;
        /// <summary>
        /// Each of these three uses Nullable.Value, so it throws InvalidOperationException when the
        /// root name is not a tag of that kind. For example, RootSdTag throws on a root that is
        /// accepted only as an SdcTag.
        /// </summary>
        public SdTag RootSdTag => Root.Name.SdTag().Value;
        public SdcTag RootSdcTag => Root.Name.SdcTag().Value;
        public SdstTag RootSdstTag => Root.Name.SdstTag().Value;

        /// <summary>
        /// Calls are kept only when DEBUG is defined at the call site. The base version checks the
        /// root name against the Allowed root tag lists.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void AssertValid()
        {
            ValidateRootTag();
        }

        #region IModel Members

        /// <summary>
        /// Deep copy of the whole tree with no parent, so edits to it never reach the model.
        /// </summary>
        public XElement CloneRoot() => new XElement(Root);
        /// <summary>
        /// CopyRoot renames only the copied root; the child elements keep their original names.
        /// </summary>
        public XElement CopyRoot(SdTag toTag) => CloneRoot(ToXName(toTag));
        public XElement CopyRoot(SdcTag toTag) => CloneRoot(ToXName(toTag));
        public XElement CopyRoot(SdstTag toTag) => CloneRoot(ToXName(toTag));
        /// <summary>
        /// XElement keeps reference equality, so hashing and Equals depend on which element
        /// instance is wrapped. Two models over the same element are equal even if their types
        /// differ, and two models over look-alike copies are not.
        /// </summary>
        public override int GetHashCode() => Root.GetHashCode();

        public override string ToString() => ToString(Indent.Zero);
        public string ToString(IIndent indent) => indent.Join(ToStringAtoms(indent));
        
        public sealed override bool Equals(object obj) => Equals(obj as ISdModel);
        /// <summary>
        /// A model never equals an EmptyModel, and testing for it first keeps EmptyModel's throwing
        /// Root getter from being reached.
        /// </summary>
        public virtual bool Equals(ISdModel other) => other != null && !(other is EmptyModel) && Object.Equals(Root, other.Root);

        /// <summary>
        /// Null means no value was given, so it never counts as a change. For example, (5, null)
        /// and (5, 5) give false and (5, 6) gives true; SetValue likewise skips null.
        /// </summary>
        protected static bool WillCauseChange<T>(T actualValue, T newValue) => newValue != null && !Object.Equals(actualValue, newValue);

        #endregion

        /// <summary>
        /// Local names of every accepted root tag for this version, listed Sd first, then Sdc, then
        /// Sdst. For AhvAvsTotals that is the name of SdTag.AhvAvsTotals followed by that of
        /// SdcTag.AhvAvs, and the list feeds the unsupported-tag message.
        /// </summary>
        protected IEnumerable<string> AllowedRootTagLocalNames
        {
            get
            {
                var sd = AllowedSdRootTags.Select(t => t.LocalName(Version));
                var sdc = AllowedSdcRootTags.Select(t => t.LocalName(Version));
                var sdst = AllowedSdstRootTags.Select(t => t.LocalName(Version));
                return sd.Concat(sdc).Concat(sdst);
            }
        }

        /// <summary>
        /// Subclasses override these to list the root names they accept. If all three stay empty,
        /// ValidateRootTag rejects every root.
        /// </summary>
        protected virtual IEnumerable<SdTag> AllowedSdRootTags => Enumerable.Empty<SdTag>();
        protected virtual IEnumerable<SdcTag> AllowedSdcRootTags => Enumerable.Empty<SdcTag>();
        protected virtual IEnumerable<SdstTag> AllowedSdstRootTags => Enumerable.Empty<SdstTag>();

        /// <summary>
        /// Document order of the child tags. SetValue, ForceElement and ToggleElement insert a
        /// missing child after the tags listed ahead of it; left empty, no tag precedes any other.
        /// </summary>
        protected virtual IEnumerable<SdTag> OrderedSdTags => Enumerable.Empty<SdTag>();
        protected virtual IEnumerable<SdcTag> OrderedSdcTags => Enumerable.Empty<SdcTag>();
        protected virtual IEnumerable<SdstTag> OrderedSdstTags => Enumerable.Empty<SdstTag>();

        /// <summary>
        /// Overridable pieces that ToString(IIndent) joins; the default delegates to the root
        /// element's own atoms.
        /// </summary>
        protected virtual IEnumerable<string> ToStringAtoms(IIndent indent) { return root.ToStringAtoms(indent); }

        protected XName ToXName(SdTag tag) => tag.XName(Version);
        protected XName ToXName(SdcTag tag) => tag.XName(Version);
        protected XName ToXName(SdstTag tag) => tag.XName(Version);

        protected XName ToXName(SdAttribute attr) => attr.XName(Version);

        /// <summary>
        /// Returns null without touching the tree when the tag has no name in this version, so
        /// getters see an unsupported tag the same way as an absent one. Only the first matching
        /// child is returned.
        /// </summary>
        protected XElement Element(SdTag tag) => tag.HasVersion(Version) ? Root.Element(ToXName(tag)) : null;
        protected XElement Element(SdcTag tag) => tag.HasVersion(Version) ? Root.Element(ToXName(tag)) : null;
        protected XElement Element(SdstTag tag) => tag.HasVersion(Version) ? Root.Element(ToXName(tag)) : null;
        /// <summary>
        /// Returns null when the attribute is absent; unlike Element, it does not check the
        /// version.
        /// </summary>
        protected XAttribute Attribute(SdAttribute attr) => Root.Attribute(ToXName(attr));

        protected IEnumerable<XElement> Elements(SdTag tag) => Root.Elements(ToXName(tag));
        protected IEnumerable<XElement> Elements(SdcTag tag) => Root.Elements(ToXName(tag));
        protected IEnumerable<XElement> Elements(SdstTag tag) => Root.Elements(ToXName(tag));

        /// <summary>
        /// Does nothing for a null value or for a tag this version lacks. An existing child gets
        /// its content replaced by the string form of value; otherwise a new child is created,
        /// inserted after the tags that precede it in OrderedSdTags, and then filled.
        /// </summary>
        protected void SetValue(SdTag tag, object value)
        {
            if(value != null && tag.HasVersion(version))
            {
                var element = Element(tag);
                if (element == null) 
                {
                    element = new XElement(ToXName(tag));                
                    // Passes the names of the tags ordered before this one: with ordered tags [A,
                    // B, C] and tag C, that is A and B.
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                element.SetValue(value);
            }
        }
        protected void SetValue(SdcTag tag, object value)
        {
            if (value != null && tag.HasVersion(version))
            {
                var element = Element(tag);
                if (element == null)
                {
                    element = new XElement(ToXName(tag));                
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                element.SetValue(value);
            }
        }
        protected void SetValue(SdstTag tag, object value)
        {
            if (value != null && tag.HasVersion(version))
            {
                var element = Element(tag);
                if (element == null)
                {
                    element = new XElement(ToXName(tag));                
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                element.SetValue(value);
            }
        }

        /// <summary>
        /// Ignores a null element and a tag this version lacks; otherwise ForceElement puts the
        /// given element in place of any current child with that tag.
        /// </summary>
        protected void SetElement(SdTag tag, XElement element)
        {
            if(element != null && tag.HasVersion(Version))
            {
                ForceElement(tag, element);
            }
        }
        protected void SetElement(SdcTag tag, XElement element)
        {
            if (element != null && tag.HasVersion(version))
            {
                ForceElement(tag, element);
            }
        }
        protected void SetElement(SdstTag tag, XElement element)
        {
            if (element != null && tag.HasVersion(version))
            {
                ForceElement(tag, element);
            }
        }

        /// <summary>
        /// Does no version check. If the very same instance is already the child, nothing changes.
        /// A different existing child is swapped out with ReplaceWith, keeping its position; with
        /// no child, the element is inserted after the preceding ordered tags.
        /// </summary>
        protected void ForceElement(SdTag tag, XElement element)
        {
            var match = Element(tag);
            if (match != element)
            {
                if (match == null)
                {
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                else
                {
                    match.ReplaceWith(element);
                }
            }
        }
        protected void ForceElement(SdcTag tag, XElement element)
        {
            var match = Element(tag);
            if (match != element)
            {
                if (match == null)
                {
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                else
                {
                    match.ReplaceWith(element);
                }
            }
        }
        protected void ForceElement(SdstTag tag, XElement element)
        {
            var match = Element(tag);
            if (match != element)
            {
                if (match == null)
                {
                    Root.AddAfter(element, TagsBefore(tag).Select(ToXName).ToArray());
                }
                else
                {
                    match.ReplaceWith(element);
                }
            }
        }
        /// <summary>
        /// Null leaves the tree alone. True makes sure an empty child exists, keeping an existing
        /// one with its content. False removes the first matching child, so any duplicates remain.
        /// </summary>
        protected void ToggleElement(SdTag tag, bool? on)
        {
            if (on.HasValue)
            {
                var found = Element(tag);
                if (on.Value)
                {
                    if (found == null)
                    {
                        Root.AddAfter(new XElement(ToXName(tag)), TagsBefore(tag).Select(ToXName).ToArray());
                    }
                }
                else
                {
                    if (found != null)
                    {
                        found.Remove();
                    }
                }
            }
        }
        protected void ToggleElement(SdcTag tag, bool? on)
        {
            if (on.HasValue)
            {
                var found = Element(tag);
                if (on.Value)
                {
                    if (found == null)
                    {
                        Root.AddAfter(new XElement(ToXName(tag)), TagsBefore(tag).Select(ToXName).ToArray());
                    }
                }
                else
                {
                    if (found != null)
                    {
                        found.Remove();
                    }
                }
            }
        }
        protected void ToggleElement(SdstTag tag, bool? on)
        {
            if (on.HasValue)
            {
                var found = Element(tag);
                if (on.Value)
                {
                    if (found == null)
                    {
                        Root.AddAfter(new XElement(ToXName(tag)), TagsBefore(tag).Select(ToXName).ToArray());
                    }                    
                }
                else
                {
                    if (found != null)
                    {
                        found.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// These overloads pass the tag's enum name to the private builders below, which throw
        /// rather than return.
        /// </summary>
        protected Exception PropertyNotAvailableException(SdTag tag) => PropertyNotAvailableException(tag.ToString());
        protected Exception PropertyNotAvailableException(SdcTag tag) => PropertyNotAvailableException(tag.ToString());
        protected Exception PropertyNotAvailableException(SdstTag tag) => PropertyNotAvailableException(tag.ToString());
        protected Exception PropertyException(SdTag tag) => PropertyException(tag.ToString());
        protected Exception PropertyException(SdcTag tag) => PropertyException(tag.ToString());
        protected Exception PropertyException(SdstTag tag) => PropertyException(tag.ToString());

        /// <summary>
        /// An absent child gives the shared Notifications.Empty. Otherwise the element is wrapped
        /// with this model's version, as SdNotifications here and as SdcNotifications in the Sdc
        /// overload.
        /// </summary>
        protected INotifications GetNotifications(SdTag tag)
        {
            var notifications = Element(tag);
            return notifications == null
                ? Model.Notifications.Empty
                : new SdNotifications(notifications, Version);
        }

        protected INotifications GetNotifications(SdcTag tag)
        {
            var notifications = Element(tag);
            return notifications == null
                ? Model.Notifications.Empty
                : new SdcNotifications(notifications, Version);
        }

        /// <summary>
        /// Like AssertValid, calls to these helpers are compiled only when DEBUG is defined at the
        /// call site.
        /// </summary>
        [Conditional("DEBUG")]
        protected void AssertValid(SdModel value) { }
        [Conditional("DEBUG")]
        protected void AssertValid<T>(IEnumerable<T> value) where T : ISdModel { foreach (var i in value.OfType<SdModel>()) { } }

        [Conditional("DEBUG")]
        protected void AssertValid(string value) { }

        [Conditional("DEBUG")]
        protected void AssertValid(IEnumerable<string> value) { }

        [Conditional("DEBUG")]
        protected void AssertNotEmpty(string value) { }

        [Conditional("DEBUG")]
        protected void AssertNoEmptyStrings(IEnumerable<string> value) { foreach (var i in value) { } }

        [Conditional("DEBUG")]
        protected void AssertValid(bool value) { }

        [Conditional("DEBUG")]
        protected void AssertValid(bool? value) { }

        [Conditional("DEBUG")]
        protected void AssertValid(decimal? value) { }

        [Conditional("DEBUG")]
        protected void AssertValid(DateTime? value) { }

        [Conditional("DEBUG")]
        protected void AssertValid(Enum value) { }

        /// <summary>
        /// TakeWhile stops at the first equal tag. A tag missing from the ordered list therefore
        /// yields the whole list, and the new child goes after every ordered tag.
        /// </summary>
        private IEnumerable<SdTag> TagsBefore(SdTag tag) => OrderedSdTags.TakeWhile(t => t != tag);
        private IEnumerable<SdcTag> TagsBefore(SdcTag tag) => OrderedSdcTags.TakeWhile(t => t != tag);
        private IEnumerable<SdstTag> TagsBefore(SdstTag tag) => OrderedSdstTags.TakeWhile(t => t != tag);

        /// <summary>
        /// Both builders throw at once. The first throws InvalidOperationException naming the tag,
        /// the allowed root local names and the version; the second throws a plain Exception saying
        /// the tag could not be read.
        /// </summary>
        private Exception PropertyNotAvailableException(string propertyName){ throw new InvalidOperationException(string.Format("'{0}' tag not supported in '{1}' under Brirelio {2}", propertyName, String.Join(", ", AllowedRootTagLocalNames), Version)); }
        private Exception PropertyException(string propertyName){ throw new Exception(string.Format("Error reading '{0}'", propertyName)); }
        /// <summary>
        /// The object initializer renames the copy only after copying, so the model's own root
        /// keeps its name.
        /// </summary>
        private XElement CloneRoot(XName cloneName) => new XElement(Root) { Name = cloneName };

        /// <summary>
        /// Accepts the root if its name maps to a tag of any of the three kinds that is listed in
        /// the matching Allowed set, checked Sd, then Sdc, then Sdst. Otherwise it throws
        /// ArgumentException.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateRootTag()
        {
            var sd = Root.Name.SdTag();
            if (sd != null && AllowedSdRootTags.Contains(sd.Value))
                return;

            var sdc = Root.Name.SdcTag();
            if (sdc != null && AllowedSdcRootTags.Contains(sdc.Value))
                return;

            var sdst = Root.Name.SdstTag();
            if (sdst != null && AllowedSdstRootTags.Contains(sdst.Value))
                return;

            throw new ArgumentException(string.Format("Invalid root tag : expected {0}, actual {1}", string.Join(", ", AllowedSdRootTags.Select(t => t.ToString())), Root.Name.LocalName));
        }

        private SaveOptions GetSaveOptions(IIndent indent) => indent == Indent.None ? SaveOptions.DisableFormatting : SaveOptions.None;
        /// <summary>
        /// Base for placeholder models. The tree-backed members throw NotImplementedException,
        /// ToString yields an empty string, and equality is by reference, so two placeholders are
        /// equal only when they are the same object.
        /// </summary>
        public abstract class EmptyModel : ISdModel
        {
            public BrirelioVersion Version { get { throw new NotImplementedException(); } }

            public XElement Root { get { throw new NotImplementedException(); } }
            
            public SdTag RootSdTag { get { throw new NotImplementedException(); } }
            public SdcTag RootSdcTag { get { throw new NotImplementedException(); } }
            public SdstTag RootSdstTag { get { throw new NotImplementedException(); } }

            public string ToString(IIndent indent) { return String.Empty; }
            public override int GetHashCode() { return base.GetHashCode(); }
            public sealed override bool Equals(object obj) { return Object.ReferenceEquals(this, obj); }
            public bool Equals(ISdModel other) { return Object.ReferenceEquals(this, other); }
        }
        
        /// <summary>
        /// Lends the model's root to an XDocument for the length of a using block. Dispose must run
        /// before the root is used elsewhere, so that a document made here lets it go.
        /// </summary>
        public class XDocumentConverter : IDisposable
        {
            public static implicit operator XDocument(XDocumentConverter source) => source.document;
            
            public XDocumentConverter(SdModel model) 
            {
                this.model = model;
                var element = model.Root;
                var parent = element.Parent;
                // XDocument would copy an element that already has a parent, and edits to the
                // document would then not reach the model. A root that already heads its own
                // document is used in place.
                if(parent != null)
                    throw new InvalidOperationException("Cannot convert non root element to XDocument");
                // A parentless root that is in no document is adopted as the new document's root
                // without copying; only in that case does this converter own the document.
                ownsDocument = element.Document == null;
                document = ownsDocument ? new XDocument(element) : element.Document;
            }
            public XDocument Document => document;
            /// <summary>
            /// Detaches the root from the document this converter created, leaving it parentless as
            /// before; a document that already existed is left untouched.
            /// </summary>
            public void Dispose() { if (ownsDocument) model.Root.Remove(); }
            
            private readonly SdModel model;
            private readonly XDocument document;
            private readonly bool ownsDocument;
        }
        
        static Func<SdTag, string> me;
        private readonly XElement root;
        private readonly BrirelioVersion version;
    }
}
