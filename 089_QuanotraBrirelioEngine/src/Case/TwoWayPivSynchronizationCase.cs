/*
 * Supplies the contract-synchronization message types to the two-way case machinery of
 * AbstractTwoWayCase, in the same pattern as the salary-declaration case. The XDocument factories
 * wrap XML as typed upload response, status and download messages. The two builders create new
 * status and download requests from request data, and the status response type switches on the
 * engine version. Unlike the declaration case, it refuses substitution in every state. Its two
 * constructors either restore a case from key/value pairs and an optional revision, or start one
 * from an upload request with a substitution argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Quanotra;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Model;
using DownloadRequest = Quanotra.Brirelio.Model.DownloadRequest;
using DownloadResponse = Quanotra.Brirelio.Model.DownloadResponse;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;
using UploadResponse = Quanotra.Brirelio.Model.UploadResponse;
using UploadStatusResponse = Quanotra.Brirelio.Model.UploadStatusResponse;


namespace Quanotra.Brirelio.Engine.Case
{
    public sealed class TwoWayPivSynchronizationCase : AbstractTwoWayCase
    {
		internal TwoWayPivSynchronizationCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, IEnumerator<Tuple<string, string>> data, int? revision)
			: base(engineFactory, folder, data, revision) { }

        /// <summary>
        /// Returns false whatever the current state, so any substitution path guarded by this check
        /// stays closed for this case type.
        /// </summary>
        public override bool IsStateValidForSubstitution()
        {
            return false;  // Substitution not implemented for SynchronizeContractDataService.
        }

        public override CaseType Type
        {
            get { return CaseType.TwoWayPivSynchronizationCase; }
        }

        protected override Func<XDocument, UploadResponse> GetUploadResponseFactory()
        {
            return x => new SynchronizeContractResponse(x);
        }

        protected override Func<XDocument, UploadStatusRequest> GetUploadStatusRequestFactory()
        {
            return x => new GetStatusFromSynchronizeContract(x);
        }

        protected override Func<XDocument, UploadStatusResponse> GetUploadStatusResponseFactory()
        {
#pragma warning disable 0618  // Obsolete
            // Before V4 the status reply is parsed as the obsolete
            // SynchronizeContractSyncResponse; V4 and later use
            // GetStatusFromSynchronizeContractResponse.
            if (this.Version < BrirelioVersion.V4)
            {
                return x => new SynchronizeContractSyncResponse(x);
            }
            else
            {
#pragma warning restore 0618
                return x => new GetStatusFromSynchronizeContractResponse(x);
            }
        }

        protected override Func<XDocument, DownloadRequest> GetDownloadRequestFactory()
        {
            return x => new GetResultFromSynchronizeContract(x);
        }

        protected override Func<XDocument, DownloadResponse> GetDownloadResponseFactory()
        {
            return x => new GetResultFromSynchronizeContractResponse(x);
        }

        protected override Func<RequestContext, DomainIdentification, DownloadRequest> GetDownloadRequestBuilder()
        {
            return (requestContext, domain) => new GetResultFromSynchronizeContract(requestContext, domain);
        }

        protected override Func<UploadRequest, UploadResponse, UploadStatusRequest> GetUploadStatusRequestBuilder()
        {
            return (request, response) => new GetStatusFromSynchronizeContract(request, response);
        }

		/// <summary>
		/// Accepts a substitution and passes it to the base class, although this case never reports
		/// a state valid for substitution.
		/// </summary>
		internal TwoWayPivSynchronizationCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, DateTime startTime, UploadRequest request, Data.ISubstitution substitution)
			: base(engineFactory, folder, startTime, request, substitution) { }
	}
}
