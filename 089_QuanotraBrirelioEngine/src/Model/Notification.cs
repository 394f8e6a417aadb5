/*
 * Defines notifications: Notification declares QualityLevel, DescriptionCode and Description
 * abstractly, and SdNotification reads them from the children of a Note element. Each getter
 * parses its child again on every call.
 */
using Quanotra.Brirelio.Engine.Model;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    public abstract class Notification : SdModel, INotification
    {
        public Notification(XElement element)
            : base(element) { }

        public Notification(XElement element, BrirelioVersion version)
            : base(element, version) { }

        /// <summary>
        /// Gets the QualityLevel.
        /// </summary>
        public abstract QualityLevel QualityLevel { get; }

        /// <summary>
        /// Gets the DescriptionCode.
        /// </summary>
        public abstract decimal DescriptionCode { get; }

        /// <summary>
        /// Gets the Description.
        /// </summary>
        public abstract string Description { get; }
    }



    public class SdNotification : Notification
    {
        public SdNotification(XElement element)
            : base(element) { }

        public SdNotification(XElement element, BrirelioVersion version)
            : base(element, version) { }

        public override QualityLevel QualityLevel
        {
            get
            {
                // A missing QualityLevel child gives null, and Enum.Parse then throws
                // ArgumentNullException. A name not found in QualityLevel, compared
                // case-sensitively, throws ArgumentException.
                var qualityLevel = (string) this.Element(SdTag.QualityLevel);
                return (QualityLevel) System.Enum.Parse(typeof(QualityLevel), qualityLevel);
            }
        }

        public override decimal DescriptionCode
        {
            get
            {
                // The explicit decimal conversion throws ArgumentNullException when the
                // DescriptionCode child is missing.
                return (decimal) this.Element(SdTag.DescriptionCode);
            }
        }

        public override string Description
        {
            get
            {
                // Returns null when the Description child is absent.
                return (string) this.Element(SdTag.Description);
            }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Note;
            }
        }
    }
}
