// Stand-in for the distributor's SOAP SalaryDeclarationService: the answers it computes.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SalaryDistributor
{
	/// <summary>
	/// Answers the service operations of versions 3 (20090803) and 4 (20130514) from the request
	/// it receives, in the service-types namespace of that request. Declarations and
	/// synchronizations are kept in memory under their job key while the service runs.
	/// </summary>
	public sealed class Operations
	{
		/// <summary>
		/// The text the interoperability check sends, and what it expects back.
		/// </summary>
		public const string UmlautString = "ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ";
		public const decimal FirstOperand = 999000000000.00m;

		public XElement Answer(XElement request)
		{
			var ns = request.Name.Namespace;
			switch (request.Name.LocalName)
			{
				case "Ping":
					return new XElement (ns + "PingResponse", new XElement (ns + "SystemDateTime", Operations.Now ()));
				case "CheckInteroperability":
					return Operations.CheckInteroperability (request, ns);
				case "DeclareSalaryDeferred":
				case "SynchronizeContractDeferred":
					return this.Accept (request, ns, request.Name.LocalName + "Response");
				case "DeclareSalary":
				case "SynchronizeContract":
					// Version 3 has a synchronous call of the same name that answers with the state at once.
					return Operations.IsVersion3 (ns)
						? this.Status (this.Register (request), ns, request.Name.LocalName + "Response")
						: this.Accept (request, ns, request.Name.LocalName + "Response");
				case "GetStatusFromDeclareSalary":
				case "GetStatusFromDeclareSalaryDeferred":
				case "GetStatusFromSynchronizeContract":
				case "GetStatusFromSynchronizeContractDeferred":
					return this.Status (this.jobs[(string) request.Element (Operations.Sdc (ns) + "JobKey")], ns, request.Name.LocalName + "Response");
				case "GetResultFromDeclareSalary":
				case "GetContributionsFromDeclareSalary":
				case "GetResultFromSynchronizeContract":
					return this.Result (request, ns, request.Name.LocalName + "Response");
				default:
					throw new NotSupportedException ("Operation not supported: " + request.Name);
			}
		}

		/// <summary>
		/// Keeps the declaration under a new job key and answers with the key.
		/// </summary>
		private XElement Accept(XElement request, XNamespace ns, string responseName)
		{
			var job = this.Register (request);
			return new XElement (ns + responseName, Operations.ResponseContext (job), new XElement (Operations.Sdc (ns) + "JobKey", job.Key));
		}

		private Job Register(XElement request)
		{
			var job = new Job (request);
			this.jobs[job.Key] = job;
			return job;
		}

		/// <summary>
		/// The plausibility state of every addressee the declaration names: all succeed, and the
		/// receivers that send results back (the two-way ones) get a completion link and its credentials.
		/// </summary>
		private XElement Status(Job job, XNamespace ns, string responseName)
		{
			var sdc = Operations.Sdc (ns);
			var states = job.Addressees.Select (addressee => new XElement (sdc + addressee.Name.LocalName,
				new XAttribute ("institutionIDRef", (string) addressee.Attribute ("institutionID") ?? ""),
				new XElement (sdc + "Success", new XElement (sdc + (Operations.IsVersion3 (ns) ? "ResponseState" : "Notification"), new XElement (sdc + "Code", "accepted")), Operations.TwoWay.Contains (addressee.Name.LocalName) ? this.Completion (job, sdc, Operations.IsVersion3 (ns)) : null)));

			return new XElement (ns + responseName,
				Operations.ResponseContext (job),
				new XElement (sdc + "JobFinished", true),
				new XElement (sdc + "PlausibilityState",
					new XElement (sdc + "Plausible",
						new XElement (sdc + "JobState", states))));
		}

		/// <summary>
		/// The result of the declaration whose completion key the request's identification carries,
		/// for the domain of that identification: the institution, then every person of the staff,
		/// identified; for BVG-LPP with one contribution a declared BVG-LPP code (employee and
		/// employer each pay 5% of the annual basis) and the totals of both, for the other domains
		/// with the number of persons.
		/// </summary>
		private XElement Result(XElement request, XNamespace ns, string responseName)
		{
			var key = request.Descendants ().First (e => !e.HasElements && this.jobs.ContainsKey (e.Value));
			var job = this.jobs[key.Value];
			var domain = key.Parent.Name.LocalName.Replace ("-Identification", "");
			var sdc = job.Sdc;
			var sd = Operations.Sd (ns);
			var declaration = job.Request.Element (sdc + "SalaryDeclaration").Element (sd + "Company");
			var institutions = declaration.Element (sd + "Institutions");
			var insurance = (institutions ?? declaration.Element (sd + "Insurances")).Elements (sd + domain).First ();
			var persons = declaration.Element (sd + "Staff").Elements (sd + "Person").Select (person => Operations.ResultPerson (person, sd)).ToArray ();
			var institution = new XElement (sdc + (institutions == null ? "Insurance" : "Institution"), insurance.Attributes (), insurance.Elements (), new XElement (sd + "GeneralValidAsOf", Operations.Now ()));
			var codes = persons.SelectMany (p => p.Descendants (sd + "BVG-LPP-Code")).Select (c => c.Value).Distinct ().ToArray ();
			var total = new Func<int, XElement[]> (count => new[] { new XElement (sd + "Total", count), new XElement (sd + "DetailsAvailable", count) });

			var success = domain != "BVG-LPP"
				? new XElement (sdc + "Success", institution, new XElement (sdc + "ChangesConsideredUpTo", Operations.Now ()),
					new XElement (sdc + "Staff", persons.Select (p => new XElement (p.Name, p.Elements ().Where (e => e.Name != sd + "Contributions")))),
					new XElement (sdc + "Summary", new XElement (sd + "NumberOf-Person-Tags", persons.Length)))
				: new XElement (sdc + "Success",
					institution,
					new XElement (sdc + "ChangesConsideredUpTo", Operations.Now ()),
					new XElement (sdc + "CodeDescriptions", codes.Select (code => new XElement (sd + "CodeDescription", new XElement (sd + "BVG-LPP-Code", code), new XElement (sd + "Description", "BVG-LPP " + code)))),
					new XElement (sdc + "Staff", new XElement (sd + "Identified", persons), new XElement (sd + "Unknown"), new XElement (sd + "Missing")),
					new XElement (sdc + "Summary",
						new XElement (sd + "Persons",
							new XElement (sd + "Identified", total (persons.Length)), new XElement (sd + "Unknown", total (0)), new XElement (sd + "Missing", total (0))),
						new XElement (sd + "Contributions-BVG-LPP-Code",
							new XElement (sd + "Identical", persons.SelectMany (p => p.Descendants (sd + "Contribution")).Count ()),
							new XElement (sd + "ManualMutationRequiredFrom", 0), new XElement (sd + "AutomaticMutationPossibleFrom", 0),
							new XElement (sd + "AutomaticMutationProcessedFrom", 0), new XElement (sd + "MappedFrom", 0),
							new XElement (sd + "Unknown", 0), new XElement (sd + "Missing", 0))));

			return new XElement (ns + responseName,
				Operations.ResponseContext (job),
				new XElement (sdc + "SalaryResult",
					new XElement (sdc + domain, new XAttribute ("institutionIDRef", (string) insurance.Attribute ("institutionID") ?? ""), success)));
		}

		private static XElement ResultPerson(XElement person, XNamespace sd)
		{
			var particulars = person.Element (sd + "Particulars");
			var contributions = person.Descendants (sd + "BVG-LPP-Salary").Select (salary =>
			{
				var basis = (decimal?) salary.Element (sd + "BVG-LPP-AnnualBasis") ?? 0m;
				var contribution = Operations.Format (decimal.Round (basis * 0.05m, 2));
				return new XElement (sd + "Contribution",
					new XElement (sd + "BVG-LPP-Code", (string) salary.Element (sd + "BVG-LPP-Code")),
					new XElement (sd + "EmployeeContribution", contribution),
					new XElement (sd + "EmployerContribution", contribution));
			});

			return new XElement (sd + "Person",
				particulars.Element (sd + "Social-InsuranceIdentification"),
				particulars.Element (sd + "Lastname"),
				particulars.Element (sd + "Firstname"),
				particulars.Element (sd + "Sex"),
				particulars.Element (sd + "DateOfBirth"),
				particulars.Element (sd + "CivilStatus"),
				new XElement (sd + "Contributions", contributions));
		}

		private static XNamespace Sd(XNamespace serviceTypes)
		{
			return serviceTypes.NamespaceName.Replace ("SalaryDeclarationServiceTypes", "SalaryDeclaration");
		}

		private XElement Completion(Job job, XNamespace sdc, bool version3)
		{
			var access = new XElement[]
			{
				new XElement (sdc + "Completion",
					new XElement (sdc + "Url", "http://127.0.0.1/completion/" + job.Key),
					new XElement (sdc + "ExpiryDate", System.Xml.XmlConvert.ToString (DateTime.Now.AddDays (30), System.Xml.XmlDateTimeSerializationMode.Local))),
				new XElement (sdc + "Credentials",
					new XElement (sdc + "Key", job.Key),
					new XElement (sdc + "Password", job.Password)),
			};
			return new XElement (sdc + (version3 ? "AddresseeContext" : "CompletionAndResult"), access);
		}

		private static XElement ResponseContext(Job job)
		{
			var sdc = job.Sdc;
			return new XElement (sdc + "ResponseContext",
				new XElement (sdc + "TransmissionDate", Operations.Now ()),
				new XElement (sdc + "DeclarationID", job.DeclarationId),
				new XElement (sdc + "ResponseID", Guid.NewGuid ().ToString ("N")),
				job.IsTestCase ? new XElement (sdc + "TestCase") : null);
		}

		private static XNamespace Sdc(XNamespace serviceTypes)
		{
			return serviceTypes.NamespaceName.Replace ("SalaryDeclarationServiceTypes", "SalaryDeclarationContainer");
		}

		private static bool IsVersion3(XNamespace ns)
		{
			return ns.NamespaceName.Contains ("20090803");
		}

		/// <summary>
		/// A declaration or synchronization received, with the addressees of its job.
		/// </summary>
		private sealed class Job
		{
			public Job(XElement request)
			{
				this.Sdc = Operations.Sdc (request.Name.Namespace);
				this.Request = request;
				this.Key = Guid.NewGuid ().ToString ("N");
				this.DeclarationId = "D-" + this.Key.Substring (0, 12);
				this.Password = Guid.NewGuid ().ToString ("N").Substring (0, 10);
			}

			public XNamespace Sdc { get; }
			public XElement Request { get; }
			public string Key { get; }
			public string DeclarationId { get; }
			public string Password { get; }

			public bool IsTestCase => this.Request.Descendants (this.Sdc + "TestCase").Any ();

			public XElement[] Addressees => this.Request.Elements (this.Sdc + "Job").Elements (this.Sdc + "Addressees").Elements ().ToArray ();
		}

		private readonly ConcurrentDictionary<string, Job> jobs = new ConcurrentDictionary<string, Job> ();

		/// <summary>
		/// The receivers that send results back after the release (091's two-way references).
		/// </summary>
		private static readonly string[] TwoWay = { "AHV-AVS", "BVG-LPP", "TaxAtSource" };

		private static XElement CheckInteroperability(XElement request, XNamespace ns)
		{
			var text = (string) request.Element (ns + "UmlautString");
			var first = (decimal) request.Element (ns + "FirstOperand");
			var second = (decimal) request.Element (ns + "SecondOperand");

			return new XElement (ns + "CheckInteroperabilityResponse",
				new XElement (ns + "UmlautStringIsCorrect", text == Operations.UmlautString),
				new XElement (ns + "FirstOperandIsCorrect", first == Operations.FirstOperand),
				new XElement (ns + "UmlautString", text.ToLowerInvariant ()),
				new XElement (ns + "AdditionResult", Operations.Format (first + second)),
				new XElement (ns + "SubtractionResult", Operations.Format (first - second)),
				new XElement (ns + "SystemDateTime", Operations.Now ()));
		}

		private static string Format(decimal value)
		{
			return value.ToString ("0.00", CultureInfo.InvariantCulture);
		}

		private static string Now()
		{
			return System.Xml.XmlConvert.ToString (DateTime.Now, System.Xml.XmlDateTimeSerializationMode.Local);
		}
	}
}
