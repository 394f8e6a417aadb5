using Quanotra.ComponentModel;

using System.Xml.Linq;

namespace Quanotra.Xml.Linq
{
	/// <summary>
	/// A wrapper around XML content; <see cref="XModel.Unwrap(object)"/> hands the content on
	/// when a model is added to an element.
	/// </summary>
	public interface IXModel
	{
		XContainer Content
		{
			get;
		}
	}

	public abstract class XModel<TEnum> : IXModel
		where TEnum : struct
	{
		protected XModel(XContainer content)
		{
			this.Content = content;
		}

		public XContainer Content
		{
			get;
			private set;
		}

		public override string ToString()
		{
			return this.Content.ToString ();
		}
	}

	/// <summary>
	/// An element named after a revisioned tag of <typeparamref name="TEnum"/>.
	/// </summary>
	public class XModelElement<TEnum> : XModel<TEnum>
		where TEnum : struct
	{
		public XModelElement(RTag<TEnum> tag, params object[] content)
			: base (new XElement (XTag.XName (tag), XModel.Unwrap (content)))
		{
			this.Tag = tag;
		}

		public RTag<TEnum> Tag
		{
			get;
			private set;
		}

		public XElement Element
		{
			get { return (XElement) this.Content; }
		}
	}

	public class XModelDocument<TEnum> : XModel<TEnum>
		where TEnum : struct
	{
		public XModelDocument(XModelElement<TEnum> root)
			: this (new XDocument (root.Element))
		{
		}

		public XModelDocument(XDocument document)
			: base (document)
		{
		}

		public XDocument Document
		{
			get { return (XDocument) this.Content; }
		}
	}
}
