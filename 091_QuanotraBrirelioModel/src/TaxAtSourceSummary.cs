using Quanotra;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Summary
    /// 
    /// MENavTypes.xsd:
    /// [top] Summary
    /// 
    /// DOC:
    /// Document-functional description of the data items and of the data item content.
    /// If the data items are transmitted structured, a description along with an example shall be
    /// given.
    /// 
    /// The detailed data can be found in different folders. The numbers in the below mentioned data
    /// structures refer to folders from the documentation "MD_AVS_Produktspezifikation_XMLSchema".
    /// 
    /// AVS-Test-Daten -> MD_AVS_Produktspezifikation_XMLSchema -> MDNavIDs.xls
    /// AVS-Test-Daten -> MD_AVS_Produktspezifikation_XMLSchema -> MENavTypes.xsd
    /// AVS-Test-Daten -> MD_AVS_Produktspezifikation_XMLSchema -> MENavTagDef.xml
    /// </summary>
    public class TaxAtSourceSummary : SdModel
    {
        public TaxAtSourceSummary(XElement element) : base(element) { }
        public TaxAtSourceSummary(XElement element, BrirelioVersion version) : base(element, version) { }

        /// <summary>
        /// The int cast throws when the element is missing or its text is not an integer.
        /// </summary>
        public int NumberOfTaxAtSourceSalaryTags
        {
            get { return (int)this.Element(SdTag.NumberOfTaxAtSourceSalaryTags); }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Summary;
            }
        }
    }
}
