/*
 * Exposes the Person children of a Staff element as a sequence of TaxAtSourcePerson wrappers, each
 * carrying this list's version.
 */
using Quanotra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Staff
	/// 
	/// MENavTypes.xsd:
	/// [top] Staff
    /// </summary>
    public class TaxAtSourcePersons : SdModel, IEnumerable<TaxAtSourcePerson>
    {
        public TaxAtSourcePersons(XElement element) : base(element) { }
        public TaxAtSourcePersons(XElement element, BrirelioVersion version) : base(element, version) { }

        public IEnumerator<TaxAtSourcePerson> GetEnumerator()
        {
            return this.Person.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Staff;
            }
        }

        private IEnumerable<TaxAtSourcePerson> Person
        {
            // Select is deferred, so every enumeration reads the current Person children again and
            // builds new wrappers. An element with no Person children enumerates as empty.
            get { return this.Elements(SdTag.Person).Select(e => new TaxAtSourcePerson(e, this.Version)); }
        }
    }
}
