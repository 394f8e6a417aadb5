/*
 * Runs a two-way contract synchronization through the same chain of states as the declaration
 * case: initial, uploaded, released, downloaded, integrated, final. The base class performs each
 * step; this class supplies delegates that turn XML into the synchronization request, response and
 * result message types, and for each step says whether the current state allows it and which state
 * follows. CreateCase starts a new case in InitialState without a substitution. A stored case is
 * rebuilt from key/value tuples, with the state read after the base fields and written by GetData
 * after the base entries. Unlike the declaration case, substitution is never allowed, and the case
 * type always qualifies for summary files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;

namespace Quanotra.Brirelio3.Engine.Case
{
    public sealed class TwoWayPivSynchronizationCase : AbstractTwoWayCase
    {
        /// <summary>
        /// Reached only through the creator delegate in CreateCase, so new cases always begin in
        /// InitialState.
        /// </summary>
        private TwoWayPivSynchronizationCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> uploadRequest)
            : base(folder, startTime, uploadRequest)
        {
            this.CurrentState = State.InitialState;
        }

        internal TwoWayPivSynchronizationCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
            : base(folder, data)
        {
            // Parsed after the base constructor has taken its entries, so the next tuple must
            // carry the Strings.State key.
            var state = TupleSerialization.ParseNextEnum<State>(data, Strings.State);
            this.CurrentState = state;
        }

        /// <summary>
        /// Checks using &gt;= depend on this member order, so new states must go where those
        /// comparisons still hold.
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
            get { return CaseType.TwoWayPivSynchronizationCase; }
        }

        #region Factory methods

        protected override Func<XDocument, AbstractUploadRequest> GetUploadRequestInstanceCreator()
        {
            return x => new ContractSynchronizationRequest(x);
        }

        protected override Func<XDocument, AbstractUploadResponse> GetUploadResponseInstanceCreator()
        {
            return x => new ContractSynchronizationResponse(x);
        }

        protected override Func<XDocument, AbstractDownloadRequest> GetDownloadRequestInstanceCreator()
        {
            return x => new ContractSynchronizationResultRequest(x);
        }

        protected override Func<XDocument, AbstractDownloadResponse> GetDownloadResponseInstanceCreator()
        {
            return x => new ContractSynchronizationResultResponse(x);
        }

        /// <summary>
        /// Builds a result request from fresh parameters, while GetDownloadRequestInstanceCreator
        /// wraps an existing XDocument.
        /// </summary>
        protected override Func<XElement, string, DateTime, CredentialData, Insurance, AbstractDownloadRequest> GetDownloadRequestBuilder()
        {
            return (xml, requestId, transmissionTime, credential, insurance)
                => new ContractSynchronizationResultRequest(xml, requestId, transmissionTime, credential, insurance);
        }

        #endregion

        /// <summary>
        /// Passes null as the substitution, because a synchronization has none; the cast holds
        /// because the creator only builds this type.
        /// </summary>
        public static TwoWayPivSynchronizationCase CreateCase(BrirelioEngine engine, DirectoryInfo folder, ContractSynchronizationRequest synchronization)
        {
            Func<DirectoryInfo, DateTime, MessageSaver<AbstractUploadRequest>, AbstractCase> creator =
                (f, st, rd) => new TwoWayPivSynchronizationCase(f, st, rd);

            return (TwoWayPivSynchronizationCase)AbstractCase.CreateCase(
                engine, folder, synchronization, null, x => new ContractSynchronizationRequest(x), creator);
        }

        #region State validation

        public override bool IsInitialState()
        {
            return this.CurrentState == State.InitialState;
        }

        public override bool IsStateValidForUpload()
        {
            // Both the base rule and InitialState are required before an upload.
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
            // Always false, whatever the state or the base rule, so a synchronization case can
            // never be substituted.
            return false;
        }

        public override bool IsStateValidForDownload()
        {
            // Download follows data release only; a case still in DataUploaded must be released
            // first.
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
            // Checks the base integration rule and accepts DataIntegrated or FinalState.
            return base.IsStateValidForIntegration()
                && this.CurrentState >= State.DataIntegrated;
        }

        public override bool IsStateValidForSummaryFileGeneration()
        {
            // Allowed from DataDownloaded onward, provided the base rule also holds.
            return base.IsStateValidForSummaryFileGeneration()
                && this.CurrentState >= State.DataDownloaded;
        }

        public override bool IsCaseTypeValidForSummaryFileGeneration()
        {
            // Overrides the base rule completely, so this case type always qualifies and only the
            // state check above limits summary files.
            return true;
        }

        #endregion

        protected override IEnumerable<Tuple<string, string>> GetData()
        {
            foreach (var entry in base.GetData())
            {
                yield return entry;
            }

            // Must stay after the base entries to match the order the restoring constructor reads.
            yield return TupleSerialization.CreateTupleForEnum(Strings.State, this.CurrentState);
        }

        private static class Strings
        {
            public static readonly string State = "State";
        }
    }
}
