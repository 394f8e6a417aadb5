/*
 * Writes each traced element's Document to System.Diagnostics.Trace when the tracing setting given
 * at construction is On; any other setting writes nothing.
 */
using Quanotra.Ebics.Core.Interfaces;
using System.Diagnostics;

namespace Quanotra.Ebics.Core.Defaults
{
    public class DefaultTraceManager : ITraceManager
    {
        public DefaultTraceManager(EbicsTracing tracing)
        {
            this.tracing = tracing;
        }

        public EbicsTracing   Tracing
        {
            get
            {
                return this.tracing;
            }
        }

        public void Trace(IEbicsRootElement element)
        {
            if (this.tracing == EbicsTracing.On)
            {
                // The object cast selects Trace.Write(object), which writes the value's ToString
                // text.
                System.Diagnostics.Trace.Write((object) element.Document);
            }
        }

        private EbicsTracing tracing;
    }
}
