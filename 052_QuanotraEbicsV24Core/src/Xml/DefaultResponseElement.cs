/*
 * Serves as the base for parsed server responses. Parse loads Document from the factory's stream,
 * and subclasses must set ReturnCode before Report is called. Report returns quietly on an OK code
 * and otherwise lets the code throw its exception.
 */
using System.Xml.Linq;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.V24.Core.Defaults;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public abstract class DefaultResponseElement : DefaultEbicsRootElement
    {
        public DefaultResponseElement(EbicsCoreSession session, IContentFactory factory, string name)
            : base(session)
        {
            Factory = factory;
            Name = name;
        }

        /// <summary>
        /// Reads from the factory passed in, not from the Factory property.
        /// </summary>
        public void Parse(IContentFactory factory)
        {
            Document = XDocument.Load(factory.Stream);
        }

        public void Report()
        {
            CheckReturnCode(ReturnCode);
        }

        /// <summary>
        /// Virtual, so a subclass can accept further codes before it falls back to throwing.
        /// </summary>
        protected virtual void CheckReturnCode(ReturnCode returnCode)
        {
            if (returnCode.Ok)
            {
                return;
            }
            returnCode.ThrowException();
        }

        public IContentFactory Factory { get; }
        public string Name { get; }
        public ReturnCode ReturnCode { get; protected set; }
    }
}
