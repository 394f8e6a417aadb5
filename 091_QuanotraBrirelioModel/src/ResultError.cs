/*
 * Wraps the Error element of a result, reusing Error for its content and accepting only the Error
 * root tag.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Error
    /// 
    /// MENavTypes.xsd:
    /// [element] Error
    /// 
    /// DOC:
    /// Contains an acknowledgement of rejection.
    /// </summary>
    public class ResultError : Error, IResultError
    {
        public ResultError(XElement element) : base(element) { }
        public ResultError(XElement element, BrirelioVersion version) : base(element, version) { }

        public AddresseeContext AddresseeContext
        {
            // Always throws NotSupportedException, so code handling an IResultError must not read
            // this property for this type.
            get { throw new NotSupportedException(); }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Error;
            }
        }
    }
}
