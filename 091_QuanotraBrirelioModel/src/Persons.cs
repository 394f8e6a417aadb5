
/*
 * Makes a staff element enumerable as Person models. GetEnumerator pulls the Person children
 * through the private Person property, which wraps each child with this model's Version. The query
 * is deferred, so each foreach reads the XML again and builds new Person objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the Staff element.
	/// </summary>
	public partial class Persons : SdModel, IEnumerable<Person>
	{
		public Persons(XElement element)
			: base (element)
		{
		}

		public Persons(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override void AssertValid()
		{
		}

		public IEnumerator<Person> GetEnumerator()
		{
			return this.Person.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator ();
		}

		#region Helpers

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Staff;
			}
		}

		private IEnumerable<Person> Person
		{
			get
			{
				return this.Elements (SdTag.Person).Select (e => new Person (e, this.Version));
			}
		}

		#endregion
	}
}
