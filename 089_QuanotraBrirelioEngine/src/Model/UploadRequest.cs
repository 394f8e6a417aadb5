/*
 * Shared base for the salary upload requests. Create picks the concrete request type from the root
 * tag, and each constructor then marks addressees with the optional filter. The request exposes
 * its Job, Substitution and SalaryDeclaration children. Split turns it into one request per
 * addressee marked for the distributor: it clones the document and removes the other receivers'
 * addressees, institutions, totals and salaries. With replaces children on a copy only when
 * something changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class UploadRequest : ServiceRequest
	{
		#region factory
		
		public static UploadRequest Create(XDocument document, System.Func<IReceiverReference, bool> filter = null)
		{
			// A null tag and any tag other than the four below both fall through to the exception.
			var tag = document.Root.Name.SdstTag ();
			
			if (tag != null)
			{
				switch (tag.Value)
				{
					case SdstTag.DeclareSalary:			return new DeclareSalary (document, filter);
					case SdstTag.SynchronizeContract:	return new SynchronizeContract (document, filter);
					case SdstTag.DeclareSalarySync:		return new DeclareSalarySync (document, filter);
					case SdstTag.SynchronizeContractSync:	return new SynchronizeContractSync (document, filter);
				}
			}
			
			throw new System.ArgumentException ("element", "Given element should have a DeclareSalary or SynchronizeContract tag");
		}
		
		public static UploadRequest Load(string uri, System.Func<IReceiverReference, bool> filter = null)
		{
			return Create (XDocument.Load (uri), filter);
		}
		
		public static UploadRequest Load(System.IO.TextReader textReader, System.Func<IReceiverReference, bool> filter = null)
		{
			return Create (XDocument.Load (textReader), filter);
		}
		
		public static UploadRequest Parse(string text, System.Func<IReceiverReference, bool> filter = null)
		{
			return Create (XDocument.Parse (text), filter);
		}
		
		#endregion
		
		
		protected UploadRequest(RequestContext requestContext, SdstTag tag, System.Func<IReceiverReference, bool> filter)
			: base (requestContext, tag)
		{
			// Runs after the base has built or wrapped the document, because it reads the Job
			// addressees from that document.
			this.FilterAddressees (filter);
		}
		
		protected UploadRequest(XDocument document, System.Func<IReceiverReference, bool> filter)
			: base (document)
		{
			this.FilterAddressees (filter);
		}
		
		protected UploadRequest(XDocument document, BrirelioVersion version, System.Func<IReceiverReference, bool> filter)
			: base (document, version)
		{
			this.FilterAddressees (filter);
		}
		
		public string Id
		{
			get
			{
				return this.RequestContext.RequestId;
			}
		}
		
		// required Job
		public Job Job
		{
			get
			{
				var element = this.Element (SdcTag.Job);
				return element == null ? null : new Job (element, this.Version);
			}
			private set
			{
				this.SetElement (SdcTag.Job, (XElement) value);
			}
		}
		
		// optional Substitution
		public ISubstitution Substitution
		{
			get
			{
				var element = this.Element (SdcTag.Substitution);
				return element == null ? null : global::Quanotra.Brirelio.Engine.Model.Substitution.Create (element, this.Version);
			}
			internal set
			{
				this.ForceElement (SdcTag.Substitution, value == null ? null : value.Root);
			}
		}
		
		// required SalaryDeclaration
		public SalaryDeclaration SalaryDeclaration
		{
			get
			{
				var element = this.Element (SdcTag.SalaryDeclaration);
				return element == null ? null : new SalaryDeclaration (element, this.Version);
			}
			private set
			{
				this.SetElement (SdcTag.SalaryDeclaration, (XElement) value);
			}
		}
		
		public bool IsTestCase
		{
			get
			{
				// A request whose context has no TestCase flag counts as not a test case.
				var test = this.RequestContext.TestCase;
				
				if (test == null)
				{
					return false;
				}
				else
				{
					return test.Value;
				}
			}
		}

		public override void AssertValid()
		{
		}
		
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.RequestContext;
				yield return SdcTag.Job;
				yield return SdcTag.Substitution;
				yield return SdcTag.SalaryDeclaration;
			}
		}
		
		protected T With<T>(RequestContext requestContext = null, Job job = null, ISubstitution substitution = null, SalaryDeclaration salaryDeclaration = null)
			where T : UploadRequest
		{
			// base.With returns this same instance when the context is unchanged, so the reference
			// test below tells whether a clone already exists.
			var clone = base.With<T> (requestContext);
			
			if (clone != this)
			{
				// Every child of the fresh clone is assigned from the arguments, null ones
				// included.
				clone.Job = job;
				clone.Substitution = substitution;
				clone.SalaryDeclaration = salaryDeclaration;
				return clone;
			}
			
			// Context unchanged: the private overload decides whether the other three children
			// call for a clone.
			return clone.With<T> (job, substitution, salaryDeclaration);
		}
		
		internal IEnumerable<T> Split<T>()
			where T : UploadRequest
		{
			// Receivers not marked for the distributor; ToList fixes the ids before any clone is
			// edited.
			var receiverIds = this.Job.Addressees.Where (x => !x.ProcessByDistributor).Select (x => x.ReceiverId).ToList ();
			
			// Example: A unmarked and B, C marked gives ids [A]; a clone loses A's data, and the
			// remainder keeps B and C. With nothing unmarked, this request itself is the remainder
			// and is not modified here.
			var remainder = receiverIds.Any () ? this.Clone<T> ().RemoveReceivers<T> (receiverIds) : this;
			// A null remainder means no staff was left after removal, so the split is empty;
			// otherwise each remaining addressee becomes its own request.
			return remainder == null ? new T[0] : remainder.ExtractReceivers<T> ();
		}
		
		#region private void FilterAddressees(System.Func<IReceiverReference, bool> filter)
		
		private void FilterAddressees(System.Func<IReceiverReference, bool> filter)
		{
			if (filter != null)
			{
				foreach (var addressee in this.Job.Addressees)
				{
					// Every addressee's flag is set from the filter result, replacing any earlier
					// value.
					addressee.ProcessByDistributor = filter (addressee);
				}
			}
		}
		
		#endregion
		
		#region private T With<T>(Job job, ISubstitution substitution, SalaryDeclaration salaryDeclaration)
		
		private T With<T>(Job job, ISubstitution substitution, SalaryDeclaration salaryDeclaration)
			where T : UploadRequest
		{
			// A clone is made when any one of the three children differs; all three are then
			// assigned from the arguments.
			if (WillCauseChange (this.Job, job) || WillCauseChange (this.Substitution, substitution) || WillCauseChange (this.SalaryDeclaration, salaryDeclaration))
			{
				var clone = this.Clone<T> ();
				clone.Job = job;
				clone.Substitution = substitution;
				clone.SalaryDeclaration = salaryDeclaration;
				return clone;
			}
			
			return this as T;
		}
		
		#endregion
		
		#region private IEnumerable<T> ExtractReceivers<T>() where T : UploadRequest
		
		private IEnumerable<T> ExtractReceivers<T>()
			where T : UploadRequest
		{
			// Lazy: each enumeration of the result clones the document once per addressee again.
			return this.Job.Addressees.SelectMany (x => this.ExtractReceiver<T> (x.ReceiverId));
		}
		
		#endregion
		
		#region private IEnumerable<T> ExtractReceiver<T>(ReceiverId receiverId)
		private IEnumerable<T> ExtractReceiver<T>(ReceiverId receiverId)
			where T : UploadRequest
		{
			// Runs only when the iterator is enumerated; each call works on its own copy, so one
			// addressee's split never edits another's.
			var clone = this.Clone<T> ();
			
			var splitted = clone.RemoveReceiversExcept<T> (receiverId);
			
			if (splitted != null)
			{
				// Skipped when the copy has no staff left for this receiver.
				yield return splitted;
			}
		}
		#endregion
		
		#region private T RemoveReceivers<T>(IEnumerable<ReceiverId> receiverIds) where T : UploadRequest
		
		private T RemoveReceivers<T>(IEnumerable<ReceiverId> receiverIds)
			where T : UploadRequest
		{
			var sd      = this.SalaryDeclaration;
			var company = sd.Company;
			var institutions = company.Institutions;
			var totals  = company.SalaryTotals;
			
			var addressees = this.Job.Addressees;
			
			// Addressees, institutions and salary totals are matched by receiver id together;
			// ToList collects them before any node is removed, so the removals do not disturb the
			// query being enumerated.
			var addresseesToRemove = addressees.AsEnumerable<IReceiver> ().Concat (institutions).Concat (totals).Where (x => receiverIds.Contains (x.ReceiverId)).ToList ();
			
			foreach (var item in addresseesToRemove)
			{
				item.Root.Remove ();
			}
			
			var staff = company.Staff;
			var persons = staff.ToList ();
			
			persons.RemoveSalaries (receiverIds);
			
			// Read again after the removal, so the check below sees the staff as it now stands in
			// the document.
			persons = staff.ToList ();
			
			if (persons.Any ())
			{
				// Salary counters are recomputed from the salaries that remain across all persons.
				company.SalaryCounters.Update (persons.SelectMany (p => p.AllSalaries));
				return this as T;
			}
			
			// Null signals that nothing is left to send; Split turns it into an empty result.
			return null;
		}
		#endregion
		#region private T RemoveReceiversExcept<T>(ReceiverId receiverId)
		private T RemoveReceiversExcept<T>(ReceiverId receiverId)
			where T : UploadRequest
		{
			var sd      = this.SalaryDeclaration;
			var company = sd.Company;
			var institutions = company.Institutions;
			var totals  = company.SalaryTotals;
			
			var addressees = this.Job.Addressees;
			
			// Mirror of RemoveReceivers: here everything whose receiver id differs from the kept
			// one is removed, so keeping B drops the addressee, institution and totals nodes of A
			// and C.
			var addresseesToRemove = addressees.AsEnumerable<IReceiver> ().Concat (institutions).Concat (totals).Where (x => x.ReceiverId != receiverId).ToList ();
			
			foreach (var item in addresseesToRemove)
			{
				item.Root.Remove ();
			}
			
			var staff = company.Staff;
			var persons = staff.ToList ();
			
			persons.RemoveSalariesExcept (receiverId);
			
			persons = staff.ToList ();
			
			if (persons.Any ())
			{
				company.SalaryCounters.Update (persons.SelectMany (p => p.AllSalaries));
				return this as T;
			}
			
			return null;
		}
		#endregion
		
	}
}
