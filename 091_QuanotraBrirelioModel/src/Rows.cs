/*
 * Turns an element with Row children into a sequence of strings, one for each Row in document
 * order. Subclasses narrow the accepted root tag to one or two of the five listed here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>Rows</c> class models a group of string rows.
	/// </summary>
	public class Rows : SdModel, IEnumerable<string>
	{
		public Rows(XElement element)
			: base(element)
		{
		}

		public Rows(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public IEnumerator<string> GetEnumerator ()
		{
			return Row.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Address;
				yield return SdTag.CompensationOffice;
				yield return SdTag.EndingSalutation;
				yield return SdTag.Link;
				yield return SdTag.Text;
			}
		}

		private IEnumerable<string> Row
		{
			get
			{
				// Deferred, so each enumeration re-reads the XML. The string cast yields the
				// concatenated text of each Row, which is empty for an empty Row. Children with
				// other tags are skipped.
				return this.Elements (SdTag.Row).Select (e => (string)e);
			}
		}
	}
}
