/*
 * Wraps a SOAP 1.1 Fault element and reads its faultcode, faultstring, faultactor and detail
 * children by unqualified name. The factory methods load or parse XML and return null unless the
 * root is Fault in the SOAP envelope namespace, and the private constructor makes them the only
 * way to get an instance. ToString joins the non-blank parts into one line, which
 * SoapFaultException uses as its message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Quanotra.Xml.Soap
{
	public class SoapFault
	{
		/// <summary>
		/// Converting a null SoapFault throws, because root is read from it.
		/// </summary>
		public static implicit operator XElement(SoapFault source)
		{
			return source.root;
		}


		public static SoapFault TryLoad(string uri)
		{
			// Load and Parse throw on unreadable or malformed XML, so only a well-formed non-Fault
			// root gives null.
			var root = XElement.Load(uri);
			return TryCreate(root);
		}

		public static SoapFault TryParse(string text)
		{
			var root = XElement.Parse(text);
			return TryCreate(root);
		}

		public static SoapFault TryCreate(XElement element)
		{
			var name = element.Name;

			if (name.NamespaceName == Namespaces.SoapEnv && name.LocalName == Tags.Fault)
			{
				return new SoapFault(element);
			}

			return null;
		}


		public XElement Root
		{
			get
			{
				return this.root;
			}
		}

		public string FaultCode
		{
			get
			{
				// The explicit string cast yields null when the child is absent, which
				// ToStringAtoms then skips.
				return (string) this.root.Element(Tags.FaultCode);
			}
		}

		public string FaultString
		{
			get
			{
				return (string) this.root.Element(Tags.FaultString);
			}
		}

		public string FaultActor
		{
			get
			{
				return (string) this.root.Element(Tags.FaultActor);
			}
		}

		public XElement Detail
		{
			get
			{
				var detail = this.root.Element(Tags.Detail);

				// Returns the only child of detail: none gives null, and more than one makes
				// SingleOrDefault throw.
				return detail == null ? null : detail.Elements().SingleOrDefault();
			}
		}

		public override string ToString()
		{
			return string.Join(", ", this.ToStringAtoms);
		}

		#region Private Methods

		private SoapFault(XElement root)
		{
			this.root = root;
		}

		/// <summary>
		/// A code of s:Client and a faultstring of bad give "Code: s:Client, Summary: bad".
		/// </summary>
		private IEnumerable<string> ToStringAtoms
		{
			get
			{
				var code = this.FaultCode;
				if (!string.IsNullOrWhiteSpace(code))
				{
					yield return string.Format("Code: {0}", code);
				}

				var summary = this.FaultString;
				if (!string.IsNullOrWhiteSpace(summary))
				{
					yield return string.Format("Summary: {0}", summary);
				}

				var actor = this.FaultActor;
				if (!string.IsNullOrWhiteSpace(actor))
				{
					yield return string.Format("Actor: {0}", actor);
				}

				var detail = this.Detail;
				if (detail != null)
				{
					yield return string.Format("Detail: {0}", detail.ToString());
				}
			}
		}

		#endregion Private Methods

		#region XML Schema

		private static class Namespaces
		{
			public const string SoapEnv = "http://schemas.xmlsoap.org/soap/envelope/";
		}

		private static class Tags
		{
			public const string Fault = "Fault";
			public const string FaultCode = "faultcode";
			public const string FaultString = "faultstring";
			public const string FaultActor = "faultactor";
			public const string Detail = "detail";
		}

		#endregion XML Schema

		#region Private Fields

		private readonly XElement root;

		#endregion Private Fields
	}
}
