/*
 * Fits the PIV declaration into the base one-way flow by supplying how upload responses and status
 * messages are parsed from XML. It also supplies how a status request is built from an upload
 * request and its response. The case adds no state or serialized data of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Quanotra.Brirelio.Model;


namespace Quanotra.Brirelio.Engine.Case
{
    public sealed class OneWayPivDeclarationCase : AbstractOneWayCase
    {
        internal OneWayPivDeclarationCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            IEnumerator<Tuple<string, string>> data,
            int? revision)
            : base(engineFactory, folder, data, revision)
        {
        }

        public override CaseType Type
        {
            get
            {
                return CaseType.OneWayPivDeclarationCase;
            }
        }

        protected override Func<XDocument, UploadResponse> GetUploadResponseFactory()
        {
            return x => new DeclareSalaryResponse(x);
        }

        /// <summary>
        /// Rebuilds a status request from saved XML, whereas the builder below creates one from a
        /// live request and response.
        /// </summary>
        protected override Func<XDocument, UploadStatusRequest> GetUploadStatusRequestFactory()
        {
            return x => new GetStatusFromDeclareSalary(x);
        }

        /// <summary>
        /// From V4 on, the status answer is parsed as a status response. Earlier versions parse
        /// it as a synchronous declare-salary response.
        /// </summary>
        protected override Func<XDocument, UploadStatusResponse> GetUploadStatusResponseFactory()
        {
            return
                Version >= BrirelioVersion.V4
                    ? (Func<XDocument, UploadStatusResponse>)(x => new GetStatusFromDeclareSalaryResponse(x))
                    : (Func<XDocument, UploadStatusResponse>)(x => new DeclareSalarySyncResponse(x));
        }

        protected override Func<UploadRequest, UploadResponse, UploadStatusRequest> GetUploadStatusRequestBuilder()
        {
            return (request, response) => new GetStatusFromDeclareSalary(request, response);
        }

        /// <summary>
        /// Starts a new case from an upload request; all state lives in the base class.
        /// </summary>
        internal OneWayPivDeclarationCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            DateTime startTime,
            UploadRequest request,
            Data.ISubstitution substitution)
            : base(engineFactory, folder, startTime, request, substitution)
        {
        }
    }
}
