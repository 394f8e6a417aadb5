/*
 * Supplies the salary-declaration message types to the two-way case machinery inherited from
 * AbstractTwoWayCase. Each protected override returns a delegate rather than an object, so the
 * base class decides when to build a message. The XDocument factories wrap an XML document as a
 * typed upload response, status request, status response, download request or download response.
 * The two builders create fresh status and download requests from request data. One constructor
 * restores a case from key/value pairs plus an optional revision; the other starts a new case from
 * an upload request and a substitution. The status response type depends on the engine version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Quanotra;
using Quanotra.Brirelio.Model;
using Quanotra.Brirelio.Engine.Data;
using DownloadRequest = Quanotra.Brirelio.Model.DownloadRequest;
using DownloadResponse = Quanotra.Brirelio.Model.DownloadResponse;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;
using UploadResponse = Quanotra.Brirelio.Model.UploadResponse;
using UploadStatusResponse = Quanotra.Brirelio.Model.UploadStatusResponse;


namespace Quanotra.Brirelio.Engine.Case
{
	public sealed class TwoWayPivDeclarationCase : AbstractTwoWayCase
	{
		internal TwoWayPivDeclarationCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, IEnumerator<Tuple<string, string>> data, int? revision)
			: base(engineFactory, folder, data, revision) { }

		internal TwoWayPivDeclarationCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, DateTime startTime, UploadRequest request, Data.ISubstitution substitution)
			: base(engineFactory, folder, startTime, request, substitution) { }

        public override CaseType Type
        {
            get { return CaseType.TwoWayPivDeclarationCase; }
        }

        protected override Func<XDocument, UploadResponse> GetUploadResponseFactory()
        {
            return x => new DeclareSalaryResponse(x);
        }

        protected override Func<XDocument, UploadStatusRequest> GetUploadStatusRequestFactory()
        {
            return x => new GetStatusFromDeclareSalary(x);
        }

        protected override Func<XDocument, UploadStatusResponse> GetUploadStatusResponseFactory()
        {
#pragma warning disable 0618  // Obsolete
            if (this.Version < BrirelioVersion.V4)
            {
                return x => new DeclareSalarySyncResponse(x);
            }
            else
            {
#pragma warning restore 0618
                return x => new GetStatusFromDeclareSalaryResponse(x);
            }
        }

        protected override Func<XDocument, DownloadRequest> GetDownloadRequestFactory()
        {
            return x => new GetResultFromDeclareSalary(x);
        }

        protected override Func<XDocument, DownloadResponse> GetDownloadResponseFactory()
        {
            return x => new GetResultFromDeclareSalaryResponse(x);
        }

        protected override Func<RequestContext, DomainIdentification, DownloadRequest> GetDownloadRequestBuilder()
        {
            return (context, domain) => new GetResultFromDeclareSalary(context, domain);
        }

        /// <summary>
        /// Pairs the original upload request with its response so that the status query can be
        /// built from both.
        /// </summary>
        protected override Func<UploadRequest, UploadResponse, UploadStatusRequest> GetUploadStatusRequestBuilder()
        {
            return (request, response) => new GetStatusFromDeclareSalary(request, response);
        }
	}
}
