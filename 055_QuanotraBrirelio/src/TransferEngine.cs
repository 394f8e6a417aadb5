/*
 * Builds a DeclareSalary request from an XML document, sends it through a WSE3 proxy whose policy
 * depends on OfflineOnly, and turns the response into a Result holding notifications and
 * per-addressee states. Upload first clears two thread-static envelope copies; the public
 * RecordSoapOutput and RecordSoapInput hooks fill them, and WriteSoapLog writes them to
 * SoapLogPath whatever the outcome. In offline mode, a WebException with status RequestCanceled
 * counts as success, and the result carries the locally generated request id. Ping and
 * CheckInteroperability build their proxy through the same CreateService and report failure
 * through LastError.
 */
namespace Quanotra.Brirelio
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Web.Services.Protocols;
	using System.Xml;
	using Microsoft.Web.Services3;
	using Microsoft.Web.Services3.Design;
	using Quanotra.Brirelio.Assertions;
	using Quanotra.Brirelio.Proxies;

	/// <summary>
	/// Sends a salary declaration to the distributor's ELM 2.2 service (20051002) over WSE3, or,
	/// offline only, writes the request to an EIV file instead of sending it.
	/// </summary>
	public class TransferEngine
	{
		public TransferEngine()
		{
			// EncryptData is true by default; CreateService hands it to
			// CustomSecurityPolicyAssertion in both online and offline mode.
			this.EncryptData = true;
		}

		public bool OfflineOnly { get; set; }
		public bool EncryptData { get; set; }
		public string EivPath { get; set; }
		public string SoapLogPath { get; set; }
		public string Language { get; set; }
		/// <summary>
		/// Each Upload replaces this with "urn:uuid:" followed by a new Guid; the same value also
		/// names the log files.
		/// </summary>
		public string RequestId { get; private set; }
		/// <summary>
		/// Only failures set this, so a successful call leaves the previous message in place.
		/// </summary>
		public string LastError { get; private set; }

		public bool Ping()
		{
			try
			{
				var echo = "ping";
				// The string goes by reference, so the check passes only if the service returns it
				// unchanged.
				this.CreateService ().Ping (ref echo);
				return echo == "ping";
			}
			catch (Exception e)
			{
				this.LastError = e.Message;
				return false;
			}
		}

		/// <summary>The service must echo the umlauts and date and compute both operations right.</summary>
		public bool CheckInteroperability()
		{
			try
			{
				// These non-ASCII letters must come back unchanged after being encoded on the way
				// out and decoded on the way in.
				const string umlauts = "äöüÄÖÜéèàç";
				var text = umlauts;
				var date = new DateTime (2005, 10, 2, 12, 0, 0);
				var sent = date;
				decimal first = 1234.56m;
				decimal second = 789.01m;

				// With 1234.56 and 789.01, the service must return exactly 2023.57 and 445.55,
				// since the values are compared as decimals.
				var umlautOk = this.CreateService ().CheckInteroperability (ref text, first, second, ref date, null, out bool firstOk, out decimal sum, out decimal difference);

				// All six conditions must hold: the flag returned by the call, the echoed text,
				// the echoed date, firstOk, the sum and the difference.
				if (umlautOk && text == umlauts && date == sent && firstOk && sum == first + second && difference == first - second)
				{
					return true;
				}

				this.LastError = "The service answered the interoperability check wrongly.";
			}
			catch (Exception e)
			{
				this.LastError = e.Message;
			}

			return false;
		}

		/// <summary>
		/// The document holds the Job, the optional Substitution and the SalaryDeclaration of the
		/// container namespace, under a root element or as the root itself.
		/// </summary>
		public bool Upload(XmlDocument document, string monitoringId, out Result result)
		{
			result = new Result ();
			this.RequestId = "urn:uuid:" + Guid.NewGuid ().ToString ();
			// Clearing these stops the log from showing an envelope from an earlier call on this
			// thread when this call fails before any hook runs.
			TransferEngine.lastInput = null;
			TransferEngine.lastOutput = null;

			// TestCase is sent as an empty element only when OperatingMode is "Test"; otherwise it
			// is null and left out.
			var context = new RequestContextType
			{
				UserAgent = new UserAgentType { Producer = "Quanotra", Name = "XGen", Version = typeof (TransferEngine).Assembly.GetName ().Version.ToString () },
				TransmissionDate = DateTime.Now,
				RequestID = this.RequestId,
				LanguageCode = Enum.TryParse (this.Language, out LanguageCodeType language) ? language : LanguageCodeType.fr,
				MonitoringID = monitoringId,
				TestCase = Properties.Settings.Default.OperatingMode == "Test" ? new EmptyType () : null,
			};

			var root = document.DocumentElement;
			// The XPath matches on local names only, so any namespace or prefix works. The leading
			// // searches the whole document and keeps the first match.
			var companyName = root.SelectSingleNode ("//*[local-name()='Company']/*[local-name()='CompanyDescription']/*[local-name()='Name']/*[local-name()='HR-RC-Name']");
			if (companyName != null)
			{
				context.CompanyName = new CompanyNameType { HRRCName = companyName.InnerText };
			}

			// Find checks the root itself and then only its direct children, so deeper elements
			// are not found; a missing element is passed to the service as null.
			var job = TransferEngine.Find (root, "Job");
			var substitution = TransferEngine.Find (root, "Substitution");
			var declaration = TransferEngine.Find (root, "SalaryDeclaration");

			try
			{
				// Only element children and attributes are copied, so text directly under Job,
				// Substitution or SalaryDeclaration is not sent.
				var response = this.CreateService ().DeclareSalary (
					context,
					job == null ? null : new JobType { Any = job.ChildNodes.OfType<XmlElement> ().ToArray (), AnyAttr = job.Attributes.OfType<XmlAttribute> ().ToArray () },
					substitution == null ? null : new SubstitutionType { Any = substitution.ChildNodes.OfType<XmlElement> ().ToArray (), AnyAttr = substitution.Attributes.OfType<XmlAttribute> ().ToArray () },
					declaration == null ? null : new SalaryDeclarationType { Any = declaration.ChildNodes.OfType<XmlElement> ().ToArray (), AnyAttr = declaration.Attributes.OfType<XmlAttribute> ().ToArray () },
					out PlausibilityStateType plausibility,
					out bool jobFinished);

				result.RequestId = response.RequestID;
				result.ResponseId = response.ResponseID;
				result.InstitutionName = response.InstitutionName;
				result.InstitutionFullUrl = response.Information == null ? null : new Completion (response.Information).FullUrl;

				// Only a PlausibleNotificationsType item adds notifications and states. Errors are
				// passed as null because only warnings and info are read from it. Any other item
				// leaves both lists empty, but the call still returns true.
				if (plausibility.Item is PlausibleNotificationsType plausible)
				{
					result.Notifications.AddRange (TransferEngine.GetNotifications (null, plausible.Warning, plausible.Info));
					TransferEngine.AddStates (result.States, plausible.JobState);
				}

				return true;
			}
			catch (WebException e) when (this.OfflineOnly && e.Status == WebExceptionStatus.RequestCanceled)
			{
				result.RequestId = this.RequestId;
				return true;
			}
			catch (SoapException e)
			{
				result.ErrorMessage = e.Message;
				// The user sees the SOAP fault detail text when it is non-empty, and the fault
				// message otherwise.
				result.ErrorMessageForUser = e.Detail != null && e.Detail.InnerText.Length > 0 ? e.Detail.InnerText : e.Message;
			}
			catch (Exception e)
			{
				result.ErrorMessage = e.Message;
				result.ErrorMessageForUser = e.Message;
			}
			finally
			{
				// The finally block also runs on both early returns, so a log is written for
				// successes too.
				this.WriteSoapLog ();
			}

			// This line is reached only after one of the two general catch blocks.
			this.LastError = result.ErrorMessage;
			return false;
		}

		/// <summary>
		/// Because the field is thread-static, uploads running on different threads keep separate
		/// copies.
		/// </summary>
		public static void RecordSoapOutput(SoapEnvelope envelope)
		{
			TransferEngine.lastOutput = envelope.OuterXml;
		}

		public static void RecordSoapInput(SoapEnvelope envelope)
		{
			TransferEngine.lastInput = envelope.OuterXml;
		}

		/// <summary>
		/// Each call builds a new proxy and a new policy; the URL is the test one only when
		/// OperatingMode is "Test".
		/// </summary>
		private SalaryDeclarationServiceWse CreateService()
		{
			var settings = Properties.Settings.Default;
			var service = new SalaryDeclarationServiceWse ();
			var policy = new Policy ();

			service.Url = settings.OperatingMode == "Test" ? settings.TestSalaryDeclarationServiceUrl : settings.ProdSalaryDeclarationServiceUrl;

			// Offline mode uses the same security assertion, an EIV file assertion given EivPath,
			// and finally OfflineAssertion, whose client output filter terminates the message.
			if (this.OfflineOnly)
			{
				policy.Assertions.Add (new CustomSecurityPolicyAssertion (this.EncryptData) { ClientToken = Certificates.GetSigningSecurityToken (), ServiceToken = Certificates.GetEncryptionSecurityToken () });
				policy.Assertions.Add (new EivFileAssertion (this.EivPath));
				policy.Assertions.Add (new OfflineAssertion ());
			}
			else
			{
				// Both tokens are fetched once here and shared by the custom assertion and
				// SecurityAssertion.
				var signing = Certificates.GetSigningSecurityToken ();
				var encryption = Certificates.GetEncryptionSecurityToken ();

				policy.Assertions.Add (new CustomSecurityPolicyAssertion (this.EncryptData) { ClientToken = signing, ServiceToken = encryption });
				policy.Assertions.Add (new EivFileAssertion (null));
				policy.Assertions.Add (new SecurityAssertion (signing, encryption, true));
			}

			service.Policy = policy;
			return service;
		}

		private void WriteSoapLog()
		{
			// A null or empty SoapLogPath turns logging off.
			if (!string.IsNullOrEmpty (this.SoapLogPath))
			{
				// For "urn:uuid:<guid>", this writes "<guid>.request.xml" from the outgoing
				// envelope and "<guid>.response.xml" from the incoming one, with an empty file
				// when either is missing.
				var name = Path.Combine (this.SoapLogPath, this.RequestId.Replace ("urn:uuid:", ""));
				File.WriteAllText (name + ".request.xml", TransferEngine.lastOutput ?? "");
				File.WriteAllText (name + ".response.xml", TransferEngine.lastInput ?? "");
			}
		}

		private static XmlElement Find(XmlElement root, string name)
		{
			const string container = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer";

			// Both the local name and the container namespace must match.
			if (root.LocalName == name && root.NamespaceURI == container)
			{
				return root;
			}

			return root.ChildNodes.OfType<XmlElement> ().FirstOrDefault (x => x.LocalName == name && x.NamespaceURI == container);
		}

		private static IEnumerable<Notification> GetNotifications(NotificationType[] errors, NotificationType[] warnings, NotificationType[] infos)
		{
			// Notifications come out in the order ERR, WRN, INF, with null arrays skipped; each
			// keeps only its Description.
			foreach (var pair in new[] { Tuple.Create ("ERR", errors), Tuple.Create ("WRN", warnings), Tuple.Create ("INF", infos) })
			{
				foreach (var notification in pair.Item2 ?? new NotificationType[0])
				{
					yield return new Notification (pair.Item1, notification.Description);
				}
			}
		}

		private static void AddStates(List<State> states, JobStateType job)
		{
			if (job == null)
			{
				return;
			}

			// Each of these six parties can have several states, each identified by its
			// institutionIDRef.
			foreach (var party in new[] { Tuple.Create ("AHV-AVS", job.AHVAVS), Tuple.Create ("UVG-LAA", job.UVGLAA), Tuple.Create ("UVGZ-LAAC", job.UVGZLAAC), Tuple.Create ("KTG-AMC", job.KTGAMC), Tuple.Create ("BVG-LPP", job.BVGLPP), Tuple.Create ("FAK-CAF", job.FAKCAF) })
			{
				foreach (var state in party.Item2 ?? new WorkingStateMultiType[0])
				{
					states.Add (new State (party.Item1, state.institutionIDRef, state));
				}
			}

			// These two parties have at most one state each, recorded with no id.
			foreach (var party in new[] { Tuple.Create ("CantonalTaxAdministration", job.CantonalTaxAdministration), Tuple.Create ("SwissFederalStatisticalOffice", job.SwissFederalStatisticalOffice) })
			{
				if (party.Item2 != null)
				{
					states.Add (new State (party.Item1, null, party.Item2));
				}
			}
		}

		/// <summary>
		/// Thread-static fields have no initializer and start as null on every thread.
		/// </summary>
		[ThreadStatic]
		private static string lastOutput;
		[ThreadStatic]
		private static string lastInput;

		public class Result
		{
			public string RequestId { get; set; }
			public string ResponseId { get; set; }
			public string ErrorMessage { get; set; }
			public string ErrorMessageForUser { get; set; }
			public string InstitutionName { get; set; }
			public string InstitutionFullUrl { get; set; }
			/// <summary>
			/// Both lists are created together with the Result and never replaced, so code can add
			/// to them directly.
			/// </summary>
			public List<Notification> Notifications { get; } = new List<Notification> ();
			public List<State> States { get; } = new List<State> ();
		}

		public class Notification
		{
			public Notification(string code, string description)
			{
				this.Code = code;
				this.Description = description;
			}

			public string Code { get; }
			public string Description { get; }
		}

		/// <summary>The result for one addressee: AHV-AVS, UVG-LAA, ..., tax administration.</summary>
		public class State
		{
			public State(string partyName, string id, WorkingStateType state)
			{
				this.PartyName = partyName;
				this.Id = id;
				this.Status = state.State;
				this.Notifications = TransferEngine.GetNotifications (state.Error, state.Warning, state.Info).ToList ();
				// Only a non-empty Warning array sets this; errors and info do not.
				this.ContainsWarnings = state.Warning != null && state.Warning.Length > 0;
				this.Completion = state.Completion == null ? null : new Completion (state.Completion);
			}

			public string PartyName { get; }
			public string Id { get; }
			public string Status { get; }
			public bool ContainsWarnings { get; }
			public List<Notification> Notifications { get; }
			public Completion Completion { get; }
		}

		/// <summary>Where the declaration is completed; FullUrl carries the credentials as a query.</summary>
		public class Completion
		{
			public Completion(AccessInformationType information)
			{
				this.Url = information.URL;
				this.UserName = information.UserName;
				this.Password = information.Password;
			}

			public string Url { get; }
			public string UserName { get; }
			public string Password { get; }

			public string FullUrl
			{
				get
				{
					// A null Url, or a missing user name, returns Url unchanged, with no
					// credentials added.
					if (this.Url == null || string.IsNullOrEmpty (this.UserName))
					{
						return this.Url;
					}

					return string.Format ("{0}{1}user={2}&password={3}", this.Url, this.Url.Contains ("?") ? "&" : "?", Uri.EscapeDataString (this.UserName), Uri.EscapeDataString (this.Password ?? ""));
				}
			}
		}

		/// <summary>Stops an offline request once the EIV file is written, before anything is sent.</summary>
		private sealed class OfflineAssertion : PolicyAssertion
		{
			public override SoapFilter CreateClientInputFilter(FilterCreationContext context) { return null; }
			/// <summary>
			/// Only client output gets a filter; the other three directions pass messages through.
			/// </summary>
			public override SoapFilter CreateClientOutputFilter(FilterCreationContext context) { return new StopFilter (); }
			public override SoapFilter CreateServiceInputFilter(FilterCreationContext context) { return null; }
			public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context) { return null; }

			private sealed class StopFilter : SoapFilter
			{
				public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
				{
					// Terminate ends processing of the outgoing envelope at this filter.
					return SoapFilterResult.Terminate;
				}
			}
		}
	}
}
