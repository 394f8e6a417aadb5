/*
 * Common base for message contexts, mapping user agent, transmission date, request id and test
 * flag onto child elements. The self-referencing type parameter lets Clone and With return the
 * concrete context type. With clones only when some argument would change a value, whereas Modify
 * writes into this instance; both keep the current date and request id when given null.
 */
using System;
using EdXml;
using System.Xml.Linq;
using Quanotra;


namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class MessageContext<T>
		: SdModel, ICloneable<T>
		where T : MessageContext<T>
	{
		protected MessageContext(BrirelioVersion version, SdcTag tag)
			: base(version, tag)
		{
		}

		protected MessageContext(XElement element)
			: base(element)
		{
		}
	
		protected MessageContext(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public UserAgent UserAgent
		{
			get
			{
				var element = this.Element(SdcTag.UserAgent);
				if (element != null)
				{
					return new UserAgent(element, this.Version);
				}
				else
				{
					return null;
				}
			}
			private set
			{
				this.SetElement(SdcTag.UserAgent, value);
			}
		}

		public DateTime TransmissionDate
		{
			get
			{
				// A missing TransmissionDate element makes the DateTime conversion throw
				// ArgumentNullException.
				return (DateTime) this.Element(SdcTag.TransmissionDate);
			}
			private set
			{
				this.SetValue(SdcTag.TransmissionDate, value);
			}
		}

		public string RequestId
		{
			get
			{
				return (string)this.Element(SdcTag.RequestId);
			}
			private set
			{
				this.SetValue(SdcTag.RequestId, value);
			}
		}

		public bool? TestCase
		{
			get
			{
				// Reads true when the TestCase element exists and false otherwise, never null; the
				// setter toggles the element from the given value.
				return this.Element(SdcTag.TestCase) != null;
			}
			private set
			{
				this.ToggleElement(SdcTag.TestCase, value);
			}
		}

		public T With(IUserAgent userAgent = null, DateTime? transmissionDate = null, string requestId = null, bool? testCase = null)
		{
			if (WillCauseChange(this.UserAgent, userAgent) ||
				WillCauseChange(this.TransmissionDate, transmissionDate) ||
				WillCauseChange(this.RequestId, requestId) ||
				WillCauseChange(this.TestCase, testCase))
			{
				var clone = this.Clone();

				clone.UpdateUserAgent(userAgent);

				// A null date or request id keeps the existing one, while TestCase is always
				// overwritten, even with null.
				if (transmissionDate.HasValue)
				{
					clone.TransmissionDate = transmissionDate.Value;
				}

				if (requestId != null)
				{
					clone.RequestId = requestId;
				}
				clone.TestCase = testCase;

				return clone;
			}

			// Nothing changes, so the same instance is returned; the type constraint makes this
			// cast succeed.
			return this as T;
		}

		public void Modify(IUserAgent userAgent = null, DateTime? transmissionDate = null, string requestId = null, bool? testCase = null)
		{
			this.UpdateUserAgent(userAgent);

			if (transmissionDate.HasValue)
			{
				this.TransmissionDate = transmissionDate.Value;
			}
			
			if (requestId != null)
			{
				this.RequestId = requestId;
			}
			this.TestCase = testCase;
		}

		public override void AssertValid()
		{
		}

		public abstract T Clone();

		public override bool Equals(ISdModel other)
		{
			// Equality rests on the request id alone, so a context without one throws rather than
			// compare.
			if (string.IsNullOrEmpty(this.RequestId)) throw new InvalidOperationException("RequestId not initialized"); 

			MessageContext<T> mc = other as MessageContext<T>;
			// Any other type or null is unequal; ids must match exactly under the invariant
			// culture.
			return mc != null && string.Compare(this.RequestId, mc.RequestId, StringComparison.InvariantCulture) == 0;
		}

		private UserAgent UpdateUserAgent(IUserAgent agent)
		{
			var userAgent = this.UserAgent;

			// A null agent leaves the current one, or its absence, unchanged.
			if (agent != null)
			{
				if (userAgent == null)
				{
					// With no existing agent a new one is created and attached through the setter;
					// otherwise the existing element is modified in place.
					return this.UserAgent = new UserAgent(this.Version, agent);
				}
				else
				{
					return userAgent.Modify(agent);
				}
			}

			return userAgent;
		}
	}
}
