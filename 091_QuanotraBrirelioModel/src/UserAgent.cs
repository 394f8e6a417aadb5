/*
 * Models the user agent element that identifies the sending software: producer, name, agent
 * version, certificate and ElmSalaryStandardVersion. Instances start empty through Create, or are
 * filled from another IUserAgent. Because the setters are private, fields change only through
 * Create, the copying constructor and Modify. Clone returns a new model over CloneRoot.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class UserAgent : SdModel, IUserAgent
	{
		public static UserAgent Create(BrirelioVersion version)
		{
			// The element name comes from the UserAgent tag for the given version, so
			// Create(version) yields an agent with no fields set.
			return new UserAgent(new XElement(SdcTag.UserAgent.XName(version)));
		}

		public static UserAgent Create(
			BrirelioVersion version, 
			string producer, 
			string name, 
			string agentVersion, 
			string certificate, 
			string elmSalaryStandardVersion)
		{
			var userAgent = Create(version);

			userAgent.Producer = producer;
			userAgent.Name = name;
			userAgent.AgentVersion = agentVersion;
			userAgent.Certificate = certificate;
			userAgent.ElmSalaryStandardVersion = elmSalaryStandardVersion;

			return userAgent;
		}

		/// <summary>
		/// Starts from an empty root for the version and copies every field from the given agent; a
		/// null agent leaves the new root empty.
		/// </summary>
		public UserAgent(BrirelioVersion version, IUserAgent userAgent) : base(version, SdcTag.UserAgent)
		{
			Modify(userAgent);
		}

		public UserAgent(XElement element) : base(element)
		{
		}

		public UserAgent(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public UserAgent Modify(IUserAgent agent)
		{
			// A null agent changes nothing. Otherwise all five fields are overwritten, including
			// with null values.
			if (agent != null)
			{
				Producer = agent.Producer;
				Name = agent.Name;
				AgentVersion = agent.AgentVersion;
				Certificate = agent.Certificate;
				ElmSalaryStandardVersion = agent.ElmSalaryStandardVersion;
			}
			return this;
		}

		public UserAgent Clone()
		{
			return new UserAgent(CloneRoot());
		}

		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.Producer;
				yield return SdcTag.Name;
				yield return SdcTag.Version;
				yield return SdcTag.Certificate;
				yield return SdcTag.ElmSalaryStandardVersion;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.UserAgent; }
		}

		public string Producer
		{
			get { return (string)Element(SdcTag.Producer); }
			private set { SetValue(SdcTag.Producer, value); }
		}

		public string Name
		{
			get { return (string)Element(SdcTag.Name); }
			private set { SetValue(SdcTag.Name, value); }
		}

		public string AgentVersion
		{
			// Read from and written to the Version child element.
			get { return (string)Element(SdcTag.Version); }
			private set { SetValue(SdcTag.Version, value); }
		}

		public string Certificate
		{
			get { return (string) Element(SdcTag.Certificate); }
			private set { SetValue(SdcTag.Certificate, value); }
		}

		public string ElmSalaryStandardVersion
		{
			get { return (string) Element(SdcTag.ElmSalaryStandardVersion); }
			private set { SetValue(SdcTag.ElmSalaryStandardVersion, value); }
		}
	}
}
