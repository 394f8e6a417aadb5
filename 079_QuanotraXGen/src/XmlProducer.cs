/*
 * Builds an XDocument incrementally from single tags, comments and text, fed one call at a time. A
 * chain of inserters, each linked to its Parent, tracks where new nodes go. A start tag inserts an
 * element and makes it current, and the matching end tag moves back to the parent. Prefixed names
 * are held with "____" in place of the colon and restored when Document is read. Listeners
 * registered before a start tag run with that element once it closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Quanotra.XGen
{
	public class XmlProducer
	{
		public XmlProducer()
		{
			this.document = new XDocument();

			// Accepts one start or self-closing tag, with '|', '-' and ':' allowed in the name.
			// Comments and end tags fail here because '!' and '/' cannot start a name.
			this.beginElementRegex = new Regex(@"^<([\w|\-:]+)[ \t\r\n/]?[^<>]*>$");
			this.commentRegex      = new Regex(@"^<!--.*-->$");
			this.endElementRegex   = new Regex(@"^</([\w|\-:]+)[ \t\r\n]*>$");

			// Built while currentInserter is still null, so the root inserter has no Parent.
			this.currentInserter = new RootInserter(this);

			this.elementStore          = new Dictionary<string, XElement>();
			this.namespaceFixes        = new Dictionary<string, string>();
			this.pendingElementListeners = new List<Action<XElement>>();
		}


		public XDocument Document
		{
			get
			{
				if (this.namespaceFixes.Count > 0)
				{
					// Serialises the document and swaps each encoded name back, in start tags and
					// (through the second Replace) in end tags, then parses a new document;
					// changes made to that copy do not reach the producer.
					string s = this.document.ToString();
					foreach (KeyValuePair<string, string> item in this.namespaceFixes)
						s = s.Replace("<" + item.Key, "<" + item.Value).Replace("</" + item.Key, "</" + item.Value);

					return XDocument.Parse(s);
				}
				else
				{
					return this.document;
				}
			}
		}

		public void AddElement(string xml)
		{
			xml = xml.Trim();

			Match match;

			match = this.beginElementRegex.Match(xml);
			if (match.Success)
			{
				string name = match.Groups[1].Value;
				string w    = xml;
				if (name.Contains(":"))
				{
					// Encode colons because they are not accepted by LINQ
					string colon = name;
					name = colon.Replace(":", "____");
					// Only occurrences of "<" plus the name are rewritten; the map goes from the
					// encoded name to the original prefixed name.
					w = xml.Replace("<" + colon, "<" + name);
					this.namespaceFixes[name] = colon;
				}

				if (xml.EndsWith("/>"))
				{
					// The element is complete without a closing tag.
					XElement element = XElement.Parse (w);

					this.currentInserter.Insert (element);

					// Pushing and popping at once attaches the pending listeners and runs them on
					// the finished element.
					this.Push(new ElementInserter (this, element));
					this.Pop();
				}
				else
				{
					// The element is incomplete. We need a closing tag.
					XElement element = XElement.Parse(w + "</" + name + ">" );

					this.currentInserter.Insert (element);

					this.Push(new ElementInserter (this, element));
				}

				return;
			}

			match = this.commentRegex.Match(xml);
			if ( match.Success )
			{
				// Drops the 4 characters of "<!--" and the 3 of "-->": "<!-- hi -->" gives " hi ",
				// which is trimmed to "hi".
				string        comment = xml.Substring (4, xml.Length-4-3).Trim();
				XComment      node    = new XComment (comment);

				this.currentInserter.Insert (node);
				return;
			}

			match = this.endElementRegex.Match(xml);
			if (match.Success)
			{
				string name = match.Groups[1].Value;
				if (name.Contains(":")) name = name.Replace(":", "____");
				ElementInserter inserter = this.currentInserter as ElementInserter;

				// An end tag at the root level, or one naming an element other than the current
				// one, throws.
				if (inserter == null || inserter.ElementName != name)
				{
					throw new ArgumentException (string.Format ("Unexpected end element: {0}", xml));
				}

				this.Pop();

				return;
			}

			throw new ArgumentException (string.Format ("Malformed xml element: {0}", xml));
		}

		public void AddText(string text)
		{
			int offset = 0;

			while (true)
			{
				// Only two-digit decimal references such as "&#41;" are decoded; any other
				// form is left as text.
				int index = text.IndexOf ("&#", offset);

				if (index < 0)
				{
					break;
				}

				string	before, area, result;
				int		code;

				before = text.Substring (0, index);
				// For "a&#41;b" the area is "41;b"; the semicolon at index 2 makes code 41 replace
				// "&#41;" with that one character. Two non-digit characters before the semicolon
				// make int.Parse throw.
				area = text.Substring (index+2);
				
				if (area.IndexOf (';') == 2)
				{
					code = int.Parse (area.Substring (0, 2), NumberStyles.None, CultureInfo.InvariantCulture);
					result = before + new string ((char) code, 1) + area.Substring (3);
					text = result;
				}

				offset = index + 1;
			}

			XText		node;
			
			node = new XText (text);
			this.currentInserter.Insert (node);
		}

		public void ReplaceDocument(XDocument xml)
		{
			// The copy constructor copies the given document, and the cleared fixes make Document
			// return it as is. Root-level inserts reach it because RootInserter reads the field on
			// every insert.
			this.document = new XDocument (xml);
			this.namespaceFixes.Clear();
		}

		public void RegisterElementListener(Action<XElement> callback)
		{
			// Callbacks wait for the next start tag, self-closing or not, and each runs once when
			// that element closes.
			this.pendingElementListeners.Add (callback);
		}
		
		public void StoreElement(string tag, XElement element)
		{
			// A later element stored under the same tag replaces the earlier one; FindElement
			// returns null for an unknown tag.
			this.elementStore[tag] = element;
		}

		public XElement FindElement(string tag)
		{
			XElement element;

			this.elementStore.TryGetValue (tag, out element);

			return element;
		}

		public static string Escape (string value)
		{
			// Serialising a text node escapes markup, so "a<b&c" becomes "a&lt;b&amp;c".
			return new XText (value).ToString ();
		}

		private abstract class Inserter
		{
			public Inserter(XmlProducer producer)
			{
				this.Producer = producer;
				// Captures the current inserter as parent, so a new inserter must be built before
				// Push makes it current.
				this.Parent   = producer.currentInserter;
				this.elementListeners = new List<Action<XElement>> ();
			}


			public Inserter Parent
			{
				get;
				private set;
			}

			public XmlProducer Producer
			{
				get;
				private set;
			}

			public abstract void Insert(XNode node);

			public virtual XElement Element
			{
				get
				{
					return null;
				}
			}

			public void AboutToPop()
			{
				XElement element = this.Element;

				if (element != null && this.elementListeners.Count > 0)
				{
					foreach (Action<XElement> callback in this.elementListeners)
					{
						callback (element);
					}
				}
			}

			public void Add(Action<XElement> callback)
			{
				this.elementListeners.Add (callback);
			}

			private readonly List<Action<XElement>> elementListeners;
		}

		private class RootInserter : Inserter
		{
			public RootInserter(XmlProducer producer)
				: base (producer)
			{
			}

			public override void Insert(XNode node)
			{
				this.Producer.document.Add (node);
			}
		}

		private class ElementInserter : Inserter
		{
			public ElementInserter(XmlProducer producer, XElement element)
				: base (producer)
			{
				this.element = element;
			}
			
			public string ElementName
			{
				get
				{
					return this.element.Name.LocalName;
				}
			}

			public override void Insert(XNode node)
			{
				this.element.Add (node);
			}

			public override XElement Element
			{
				get
				{
					return this.element;
				}
			}

			private readonly XElement element;
		}

		private void Push(Inserter inserter)
		{
			this.currentInserter = inserter;

			// Moves the pending listeners onto the new current inserter, so they belong to this
			// element only.
			foreach (var item in this.pendingElementListeners)
			{
				this.currentInserter.Add (item);
			}
			this.pendingElementListeners.Clear ();
		}

		private void Pop()
		{
			this.currentInserter.AboutToPop ();
			this.currentInserter = this.currentInserter.Parent;
		}

		private			XDocument										document;
		private readonly Regex											beginElementRegex;
		private readonly Regex											commentRegex;
		private readonly Regex											endElementRegex;

		private readonly Dictionary<string, XElement>					elementStore;
		private readonly List<Action<XElement>>							pendingElementListeners;
		private readonly Dictionary<string, string>						namespaceFixes;

		private Inserter			currentInserter;
	}
}
