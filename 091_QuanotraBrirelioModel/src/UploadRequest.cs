/*
 * Base for upload requests, whose XML holds a request context, a job with addressees, an optional
 * substitution and a salary declaration. Create picks the concrete class from the document's root
 * tag. Every constructor runs FilterAddressees, which marks each addressee for processing by the
 * distributor according to the caller's filter. Split then works on clones of this request and
 * strips receivers from their XML, giving one request per marked addressee, with each person's
 * salaries and the company's salary counters brought in line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Quanotra.Brirelio.Model
{
    public abstract class UploadRequest : ServiceRequest
    {
        /// <summary>
        /// Dispatches on the root tag: DeclareSalary, SynchronizeContract and their Sync forms map
        /// to their classes. Any other tag reaches the throw.
        /// </summary>
        public static UploadRequest Create(XDocument document, Func<IReceiverReference, bool> filter = null)
        {
            var tag = document.Root.Name.SdstTag();
            switch (tag)
            {
                case SdstTag.DeclareSalary:
                    return new DeclareSalary(document, filter);

                case SdstTag.SynchronizeContract:
                    return new SynchronizeContract(document, filter);

                case SdstTag.DeclareSalarySync:
                    return new DeclareSalarySync(document, filter);
                case SdstTag.SynchronizeContractSync:
                    return new SynchronizeContractSync(document, filter);
            }
            throw new ArgumentException("Given element should have a DeclareSalary or SynchronizeContract tag", "element");
        }

        public static UploadRequest Load(string uri, Func<IReceiverReference, bool> filter = null)
        {
            return Create(XDocument.Load(uri), filter);
        }

        public static UploadRequest Load(System.IO.TextReader textReader, Func<IReceiverReference, bool> filter = null)
        {
            return Create(XDocument.Load(textReader), filter);
        }

        public static UploadRequest Parse(string text, Func<IReceiverReference, bool> filter = null)
        {
            return Create(XDocument.Parse(text), filter);
        }

        /// <summary>
        /// Filtering runs after the base constructor, because it reads Job.Addressees from the
        /// finished document.
        /// </summary>
        protected UploadRequest(RequestContext requestContext, SdstTag tag, Func<IReceiverReference, bool> filter)
            : base(requestContext, tag)
        {
            this.FilterAddressees(filter);
        }

        protected UploadRequest(XDocument document, Func<IReceiverReference, bool> filter)
            : base(document)
        {
            this.FilterAddressees(filter);
        }

        protected UploadRequest(XDocument document, BrirelioVersion version, Func<IReceiverReference, bool> filter)
            : base(document, version)
        {
            this.FilterAddressees(filter);
        }

        /// <summary>
        /// Requires a request context; the id is the context's RequestId.
        /// </summary>
        public string Id
        {
            get
            {
                return this.RequestContext.RequestId;
            }
        }

        public Job Job
        {
            get
            {
                var declareSalary = this.Element(SdcTag.Job);
                if (declareSalary != null)
                {
                    return new Job(declareSalary, this.Version);
                }
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.Job, value);
            }
        }

        /// <summary>
        /// The setter writes the substitution's Root through ForceElement, or null when there is no
        /// substitution, unlike the other parts, which go through SetElement.
        /// </summary>
        public ISubstitution Substitution
        {
            get
            {
                var substitution = this.Element(SdcTag.Substitution);
                if (substitution != null)
                {
                    return Model.Substitution.Create(substitution, this.Version);
                }
                return null;
            }
            internal set
            {
                this.ForceElement(SdcTag.Substitution, value == null ? null : value.Root);
            }
        }

        public SalaryDeclaration SalaryDeclaration
        {
            get
            {
                var salaryDeclarationElement = this.Element(SdcTag.SalaryDeclaration);
                if (salaryDeclarationElement != null)
                {
                    return new SalaryDeclaration(salaryDeclarationElement, this.Version);
                }
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.SalaryDeclaration, value);
            }
        }

        /// <summary>
        /// A missing TestCase value counts as false, but the request context itself must exist.
        /// </summary>
        public bool IsTestCase
        {
            get
            {
                return this.RequestContext.TestCase ?? false;
            }
        }

        public override void AssertValid()
        {
        }

        /// <summary>
        /// Order of the child elements: RequestContext, Job, Substitution, SalaryDeclaration.
        /// </summary>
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

        /// <summary>
        /// When the base call clones because the context changed, all three passed body values are
        /// assigned to that clone as they are. Otherwise the private overload decides whether any
        /// of them needs a clone.
        /// </summary>
        protected T With<T>(
            RequestContext requestContext = null,
            Job job = null,
            ISubstitution substitution = null,
            SalaryDeclaration salaryDeclaration = null)
            where T : UploadRequest
        {
            var typed = base.With<T>(requestContext);

            if (typed != this)
            {
                typed.Job = job;
                typed.Substitution = substitution;
                typed.SalaryDeclaration = salaryDeclaration;
                return typed;
            }
            else
            {
                return ((UploadRequest)(object)typed).With<T>(job, substitution, salaryDeclaration);
            }
        }

        /// <summary>
        /// Example: addressees A and C are marked for the distributor and B is not. B becomes the
        /// only remaining id, and a clone has B's nodes and salaries removed. Extraction over A and
        /// C then yields two requests, one keeping only A and one keeping only C. The result is
        /// lazy, so each enumeration clones again.
        /// </summary>
        internal IEnumerable<T> Split<T>()
            where T : UploadRequest
        {
            // Addressees left unmarked by the filter are collected here, to be removed before
            // splitting.
            var remainIds = this.Job.Addressees
                .Where(x => !x.ProcessByDistributor)
                .Select(x => x.ReceiverId)
                .ToList();
            // When every addressee is marked, this instance is used directly; ExtractReceiver
            // still clones before removing anything, so this instance is never changed.
            var request = remainIds.Any()
                ? (UploadRequest)this.Clone<T>().RemoveReceivers<T>(remainIds)
                : this;
            if (request != null)
            {
                return request.ExtractReceivers<T>();
            }
            return Enumerable.Empty<T>();
        }

        /// <summary>
        /// A null filter leaves each addressee's flag as it is. Otherwise every addressee's
        /// ProcessByDistributor flag is overwritten with the filter's verdict, which requires a Job
        /// element.
        /// </summary>
        private void FilterAddressees(Func<IReceiverReference, bool> filter)
        {
            if (filter != null)
            {
                foreach (var recv in this.Job.Addressees)
                {
                    recv.ProcessByDistributor = filter(recv);
                }
            }
        }

        /// <summary>
        /// Clones when any of the three parts would change and then assigns all three to the clone;
        /// otherwise returns this instance.
        /// </summary>
        private T With<T>(Job job, ISubstitution substitution, SalaryDeclaration salaryDeclaration)
            where T : UploadRequest
        {
            if (
                WillCauseChange(this.Job, job) ||
                WillCauseChange(this.Substitution, substitution) ||
                WillCauseChange(this.SalaryDeclaration, salaryDeclaration))
            {
                var clonedRequest = this.Clone<T>();
                clonedRequest.Job = job;
                clonedRequest.Substitution = substitution;
                clonedRequest.SalaryDeclaration = salaryDeclaration;
                return clonedRequest;
            }
            else
            {
                return this as T;
            }
        }

        /// <summary>
        /// One result per addressee, in addressee order; each comes from its own clone.
        /// </summary>
        private IEnumerable<T> ExtractReceivers<T>()
            where T : UploadRequest
        {
            return this.Job.Addressees.SelectMany(x => this.ExtractReceiver<T>(x.ReceiverId));
        }

        /// <summary>
        /// Works on a fresh clone, so the receivers removed for one addressee do not affect the
        /// next one.
        /// </summary>
        private IEnumerable<T> ExtractReceiver<T>(ReceiverId receiverId)
            where T : UploadRequest
        {
            var request = this.Clone<T>();
            var splitted = request.RemoveReceiversExcept<T>(receiverId);
            if (splitted != null)
            {
                yield return splitted;
            }
        }

        /// <summary>
        /// Removes matching addressee, institution and salary-total nodes, then drops those
        /// receivers' salaries from staff members and recomputes the salary counters from every
        /// salary still left.
        /// </summary>
        private T RemoveReceivers<T>(IEnumerable<ReceiverId> receiverIds)
            where T : UploadRequest
        {
            var declaration = this.SalaryDeclaration;
            var company = declaration.Company;
            var institutions = company.Institutions;
            var totals = company.SalaryTotals;
            var addressees = this.Job.Addressees;

            // The list is built before any removal, so the XML tree does not change during the
            // query.
            var nodes = addressees
                .AsEnumerable<IReceiver>()
                .Concat(institutions)
                .Concat(totals)
                .Where(x => receiverIds.Contains(x.ReceiverId))
                .ToList();

            foreach (var node in nodes) node.Root.Remove();

            var persons = company.Staff;
            // The counters are rebuilt after the salaries are removed, so they count only what
            // remains.
            persons.ToList().RemoveSalaries(receiverIds);
            company.SalaryCounters.Update(persons.ToList().SelectMany(p => p.AllSalaries));

            return this as T;
        }

        /// <summary>
        /// The inverse of RemoveReceivers: every addressee, institution and total node whose
        /// ReceiverId differs from the given one is removed, salaries are cut to that receiver and
        /// the counters are recomputed from what is left.
        /// </summary>
        private T RemoveReceiversExcept<T>(ReceiverId receiverId)
            where T : UploadRequest
        {
            var declaration = this.SalaryDeclaration;
            var company = declaration.Company;
            var institutions = company.Institutions;
            var totals = company.SalaryTotals;
            var addressees = this.Job.Addressees;

            var nodes = addressees
                .AsEnumerable<IReceiver>()
                .Concat(institutions)
                .Concat(totals)
                .Where(x => x.ReceiverId != receiverId)
                .ToList();

            foreach (var node in nodes) node.Root.Remove();

            var persons = company.Staff;
            persons.ToList().RemoveSalariesExcept(receiverId);
            company.SalaryCounters.Update(persons.ToList().SelectMany(p => p.AllSalaries));

            return this as T;
        }
    }
}
