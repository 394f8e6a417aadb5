/*
 * Generic base for message contexts that reads and writes user agent, transmission date, request
 * id and test flag on the underlying XML. T is the concrete subclass, so Clone and With return it.
 * With returns a modified clone when WillCauseChange reports a change for some argument, and
 * otherwise returns this; Modify edits in place. Both pass the user agent through UpdateUserAgent,
 * and equality compares request ids.
 */
using System;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    public abstract class MessageContext<T> : SdModel, ICloneable<T> where T  :MessageContext<T>
    {
        public abstract T Clone();

        protected MessageContext(BrirelioVersion version, SdcTag tag): base(version, tag)
        {
        }

        protected MessageContext(XElement element): base(element)
        {
        }

        protected MessageContext(XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        public UserAgent UserAgent
        {
            get
            {
                var element = Element(SdcTag.UserAgent);

                return element != null ? new UserAgent(element, Version) : null;
            }
            private set { SetElement(SdcTag.UserAgent, (XElement)value); }
        }

        public DateTime TransmissionDate
        {
            get { return (DateTime)Element(SdcTag.TransmissionDate); }
            private set { SetValue(SdcTag.TransmissionDate, value); }
        }

        public string RequestId
        {
            get { return (string)Element(SdcTag.RequestId); }
            private set { SetValue(SdcTag.RequestId, value); }
        }

        public bool? TestCase
        {
            // Reports only whether the element exists: true if present and false otherwise, never
            // null.
            get { return Element(SdcTag.TestCase) != null; }
            private set { ToggleElement(SdcTag.TestCase, value); }
        }

        public T With(IUserAgent userAgent = null, DateTime? transmissionDate = null, string requestId = null, bool? testCase = null)
        {
            if (WillCauseChange(UserAgent, userAgent) ||
                WillCauseChange(TransmissionDate, transmissionDate) ||
                WillCauseChange(RequestId, requestId) ||
                WillCauseChange(TestCase, testCase))
            {
                // Edits are applied to the clone rather than to this instance.
                var clone = Clone();
                clone.UpdateUserAgent(userAgent);
                if (transmissionDate != null)
                    clone.TransmissionDate = transmissionDate.Value;

                // Request id and test flag are overwritten on the copy only when given, so passing
                // null keeps the existing values.
                if (requestId != null)
                    clone.RequestId = requestId;
                if (testCase != null)
                    clone.TestCase = testCase;

                return clone;
            }

            // When no argument would change anything, the same instance is returned, so callers
            // may get back the object they called With on.
            return this as T;
        }

        /// <summary>
        /// Changes this instance in place; unlike With, it clears request id and test flag when
        /// null is passed.
        /// </summary>
        public void Modify(IUserAgent userAgent = null, DateTime? transmissionDate = null, string requestId = null, bool? testCase = null)
        {
            UpdateUserAgent(userAgent);
            if (transmissionDate != null)
                TransmissionDate = transmissionDate.Value;

            RequestId = requestId;
            TestCase = testCase;
        }

        public override void AssertValid()
        {
        }

        public override bool Equals(ISdModel other)
        {
            // Throws InvalidOperationException when this context has no request id. An empty or
            // null request id on the other side simply does not match.
            if (string.IsNullOrEmpty(RequestId))
                throw new System.InvalidOperationException("RequestId not initialized");

            return other is MessageContext<T> && string.Compare(RequestId, ((MessageContext<T>)other).RequestId, System.StringComparison.InvariantCulture) == 0;
        }

        private UserAgent UpdateUserAgent(IUserAgent agent)
        {
            var userAgent = UserAgent;

            // With no agent given, the current user agent, possibly null, is left as it is.
            if (agent == null)
            {
                return userAgent;
            }

            // With no existing agent, a new one is built from the interface and stored through the
            // private setter. Otherwise the existing agent's Modify is called and its result
            // returned.
            return userAgent == null
                ? (UserAgent = new UserAgent(Version, agent))
                : userAgent.Modify(agent);
        }
    }
}
