/*
 * Reads the From and Until dates of a Period element.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Time_Period
	/// 
	/// DOC:
	/// The individual data items
	/// Liste von MiXINES
	/// 
	/// MENavTypes.xsd:
	/// [top] Time_Period
	/// </summary>
	public class TimePeriod : SdModel
	{
        public TimePeriod(XElement element) : base(element) { }
        public TimePeriod(XElement element, BrirelioVersion version) : base(element, version) { }

        public DateTime From
        {
            // Both dates are non-nullable, so a missing From or Until element makes the explicit
            // XElement conversion throw ArgumentNullException.
            get { return (DateTime)this.Element(SdTag.From); }
        }

        public DateTime Until
        {
            get { return (DateTime)this.Element(SdTag.Until); }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Period;
            }
        }
	}
}
