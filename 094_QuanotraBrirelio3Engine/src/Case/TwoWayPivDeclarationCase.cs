/*
 * Runs a two-way salary declaration through a fixed chain of states: initial, uploaded, released,
 * downloaded, integrated, then final. The base class performs each step; this class supplies
 * delegates that turn XML into the concrete declaration and contributions message types, and for
 * each step says whether the current state allows it and which state follows. CreateCase starts a
 * new case in InitialState. A stored case is rebuilt from key/value tuples: the constructor reads
 * the state after the base fields, and GetData writes it after the base entries, so both sides
 * must keep that order. Substitution stays allowed from DataReleased onward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Xml.Linq;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;

namespace Quanotra.Brirelio3.Engine.Case
{
    public sealed class TwoWayPivDeclarationCase : AbstractTwoWayCase
    {
        /// <summary>
        /// Reached only through the creator delegate in CreateCase, which keeps the initial state
        /// assignment on the new-case path.
        /// </summary>
        private TwoWayPivDeclarationCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> uploadRequest)
            : base(folder, startTime, uploadRequest)
        {
            this.CurrentState = State.InitialState;
        }

        internal TwoWayPivDeclarationCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
            : base(folder, data)
        {
            // The base constructor has already consumed its tuples, so the next entry must be
            // keyed Strings.State or parsing fails.
            var state = TupleSerialization.ParseNextEnum<State>(data, Strings.State);
            this.CurrentState = state;
        }

        /// <summary>
        /// Several checks compare with &gt;=, so they rely on this declaration order; inserting a
        /// member in the middle changes which states pass them.
        /// </summary>
        public enum State
        {
            InitialState,
            DataUploaded,
            DataReleased,
            DataDownloaded,
            DataIntegrated,
            FinalState,
        }

        public State CurrentState { get; private set; }

        public override CaseType Type
        {
            get { return CaseType.TwoWayPivDeclarationCase; }
        }

        #region Factory methods

        protected override Func<XDocument, AbstractUploadRequest> GetUploadRequestInstanceCreator()
        {
            return x => new SalaryDeclarationRequest(x);
        }

        protected override Func<XDocument, AbstractUploadResponse> GetUploadResponseInstanceCreator()
        {
            return x => new SalaryDeclarationResponse(x);
        }

        protected override Func<XDocument, AbstractDownloadRequest> GetDownloadRequestInstanceCreator()
        {
            return x => new SalaryDeclarationContributionsRequest(x);
        }

        protected override Func<XDocument, AbstractDownloadResponse> GetDownloadResponseInstanceCreator()
        {
            return x => new SalaryDeclarationContributionsResponse(x);
        }

        /// <summary>
        /// Builds a contributions request from an XML body, request id, transmission time,
        /// credential and insurance, whereas the instance creators above wrap an existing
        /// XDocument.
        /// </summary>
        protected override Func<XElement, string, DateTime, CredentialData, Insurance, AbstractDownloadRequest> GetDownloadRequestBuilder()
        {
            return (xml, requestId, transmissionTime, credential, insurance)
                => new SalaryDeclarationContributionsRequest(xml, requestId, transmissionTime, credential, insurance);
        }

        #endregion

        /// <summary>
        /// Passes the request parser and the private-constructor creator to the shared factory; the
        /// cast holds because that creator only constructs this type.
        /// </summary>
        public static TwoWayPivDeclarationCase CreateCase(BrirelioEngine engine, DirectoryInfo folder, SalaryDeclarationRequest declaration, Substitution substitution)
        {
            Func<DirectoryInfo, DateTime, MessageSaver<AbstractUploadRequest>, AbstractCase> creator =
                (f, st, rd) => new TwoWayPivDeclarationCase(f, st, rd);

            return (TwoWayPivDeclarationCase)AbstractCase.CreateCase(
                engine, folder, declaration, substitution, x => new SalaryDeclarationRequest(x), creator);
        }

        #region State validation

        public override bool IsInitialState()
        {
            return this.CurrentState == State.InitialState;
        }

        public override bool IsStateValidForUpload()
        {
            // Each check ANDs the base rule with this class's state rule, so both must hold; here
            // upload is allowed only from InitialState.
            return base.IsStateValidForUpload()
                && this.IsInitialState();
        }

        protected override void GoToStateAfterUpload()
        {
            this.CurrentState = State.DataUploaded;
        }

        public override bool IsStateValidForDataRelease()
        {
            return base.IsStateValidForDataRelease()
                && this.CurrentState == State.DataUploaded;
        }

        protected override void GoToStateAfterDataRelease()
        {
            this.CurrentState = State.DataReleased;
        }

        public override bool IsStateValidForSubstitution()
        {
            return base.IsStateValidForSubstitution()
                && this.CurrentState >= State.DataReleased;
        }

        public override bool IsStateValidForDownload()
        {
            return base.IsStateValidForDownload()
                && this.CurrentState == State.DataReleased;
        }

        protected override void GoToStateAfterDownload()
        {
            this.CurrentState = State.DataDownloaded;
        }

        public override bool IsStateValidForIntegration()
        {
            return base.IsStateValidForIntegration()
                && this.CurrentState == State.DataDownloaded;
        }

        protected override void GoToStateAfterIntegration()
        {
            this.CurrentState = State.DataIntegrated;
        }

        public override bool IsStateIsValidForFinish()
        {
            return base.IsStateIsValidForFinish()
                && this.CurrentState == State.DataIntegrated;
        }

        protected override void GoToStateAfterFinish()
        {
            this.CurrentState = State.FinalState;
        }

        public override bool IsStateValidForReintegration()
        {
            // Uses the base integration rule rather than a base reintegration rule, and allows
            // DataIntegrated or FinalState.
            return base.IsStateValidForIntegration()
                && this.CurrentState >= State.DataIntegrated;
        }

        public override bool IsStateValidForSummaryFileGeneration()
        {
            // A summary file can be produced from DataDownloaded onward, so it covers
            // DataDownloaded, DataIntegrated and FinalState.
            return base.IsStateValidForSummaryFileGeneration()
                && this.CurrentState >= State.DataDownloaded;
        }

        public override bool IsCaseTypeValidForSummaryFileGeneration()
        {
            // Adds no rule of its own and leaves the decision entirely to the base class.
            return base.IsCaseTypeValidForSummaryFileGeneration();
        }

        #endregion

        protected override IEnumerable<Tuple<string, string>> GetData()
        {
            foreach (var entry in base.GetData())
            {
                yield return entry;
            }

            // Written last so that the restoring constructor, which parses the state after the
            // base fields, reads the entries in the same order.
            yield return TupleSerialization.CreateTupleForEnum(Strings.State, this.CurrentState);
        }

        private static class Strings
        {
            /// <summary>
            /// The key must match between GetData and the restoring constructor, or stored cases
            /// cannot be read back.
            /// </summary>
            public static readonly string State = "State";
        }
    }
}
