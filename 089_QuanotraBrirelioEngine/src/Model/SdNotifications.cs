/*
 * Enumerates the Note children of its element as SdNotification objects that carry this.Version.
 */
using Quanotra.Brirelio.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    public class SdNotifications : Notifications
    {
        public SdNotifications(XElement element)
            : base(element) { }

        public SdNotifications(XElement element, BrirelioVersion version)
            : base(element, version) { }

        public override IEnumerator<INotification> GetEnumerator()
        {
            // Lazy: each enumeration creates new wrappers, and Cast adapts the sequence to the
            // INotification element type that the enumerator needs.
            return this.Elements(SdTag.Note).
                Select(e => new SdNotification(e, this.Version)).
                Cast<INotification>().
                GetEnumerator();
        }
    }
}
