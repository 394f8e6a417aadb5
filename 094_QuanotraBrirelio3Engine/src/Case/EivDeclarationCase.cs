/*
 * Manages one salary declaration case whose request is written to a local Eiv file rather than
 * being sent over the network. The case moves through InitialState, EivFileGenerated and
 * FinalState, and GenerateEivFile performs the only move out of InitialState. GetData writes the
 * state, followed by the Eiv file name once a file exists, and the restoring constructor reads
 * those pairs back in the same order. CreateCase hands the base class a factory and a parser so
 * that the base builds this concrete type.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Case
{
    public sealed class EivDeclarationCase : AbstractCase
    {
        private EivDeclarationCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> request)
            : base(folder, startTime, request)
        {
            CurrentState = State.InitialState;
            EivFile = null;
        }

        /// <summary>
        /// Rebuilds a saved case from the key/value pairs that GetData produced. The reads must
        /// stay in the same order as the writes: the base pairs come first, then State, then the
        /// file name.
        /// </summary>
        internal EivDeclarationCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
            : base(folder, data)
        {
            State state = data.ParseNextEnum<State>(Strings.State);

            var eivFile = default(FileInfo);
            // The comparison relies on the enum's declaration order (InitialState 0,
            // EivFileGenerated 1, FinalState 2). A FinalState case therefore also carries a file
            // name.
            if (state >= State.EivFileGenerated)
            {
                var fileName = data.ParseNextString(Strings.EivFile);
                eivFile = Tools.GetFileInfo(folder, fileName);
            }

            this.CurrentState = state;
            this.EivFile = eivFile;
        }

        public FileInfo EivFile { get; private set; }

        protected override FileInfo UploadRequestSoapFile
        {
            get { return this.EivFile; }
        }

        public State CurrentState { get; private set; }

        public override CaseType Type
        {
            get { return CaseType.EivDeclarationCase; }
        }

        /// <summary>
        /// Builds the same SalaryDeclarationRequest as the parser that CreateCase passes to the
        /// base class.
        /// </summary>
        protected override Func<XDocument, AbstractUploadRequest> GetUploadRequestInstanceCreator()
        {
            return (x) =>
            {
                return new SalaryDeclarationRequest(x);
            };
        }

        public static EivDeclarationCase CreateCase(
            BrirelioEngine engine,
            DirectoryInfo folder,
            SalaryDeclarationRequest declaration,
            Substitution substitution)
        {
            Func<DirectoryInfo, DateTime, MessageSaver<AbstractUploadRequest>, AbstractCase> factory =
                (f, st, rd) =>
                {
                    return new EivDeclarationCase(f, st, rd);
                };
            Func<XDocument, AbstractUploadRequest> parser =
                (x) =>
                {
                    return new SalaryDeclarationRequest(x);
                };

            var t = CreateCase(engine, folder, declaration, substitution, parser, factory);

            // The cast holds only because the factory given above builds an EivDeclarationCase.
            return (EivDeclarationCase)t;
        }

        public override bool IsInitialState()
        {
            return this.CurrentState == State.InitialState;
        }

        /// <summary>
        /// Throws unless the case is free of errors and still in InitialState. A second call after
        /// success therefore fails instead of producing a new file.
        /// </summary>
        public void GenerateEivFile(BrirelioEngine engine)
        {
            if (IsError)
            {
                throw new InvalidOperationException("The case is in the error state");
            }

            if (!IsInitialState())
            {
                throw new InvalidOperationException("Invalid state");
            }

            {
                var msg = this.UploadRequest.GetMessage();

                var requestId = engine.GenerateNewRequestId();
                msg.SetRequestId(requestId);

                var transmissionTime = DateTime.Now;
                msg.SetTransmissionDate(transmissionTime);

                // The file name is fixed, so every case writes declaration.eiv inside its own
                // folder.
                var eivFile = GetEivFile(this.Folder);

                var webService = engine.BuildOfflineWebService(eivFile);
                // If this call throws, the steps below never run: nothing is saved and the case
                // stays in InitialState.
                webService.Call(msg.AsText());

                this.UploadRequest.Save();

                this.EivFile = eivFile;
                this.BrirelioId = requestId;
                this.CurrentState = State.EivFileGenerated;

                // Persists the case only after the file, the id and the state are all set, so
                // GetData writes the file name together with the new state.
                this.Write();
            }
        }

        /// <summary>
        /// Substitution is allowed in EivFileGenerated and in FinalState, but finishing is allowed
        /// only in EivFileGenerated.
        /// </summary>
        public override bool IsStateValidForSubstitution()
        {
            return base.IsStateValidForSubstitution() && this.CurrentState >= State.EivFileGenerated;
        }

        public override bool IsStateIsValidForFinish()
        {
            return base.IsStateIsValidForFinish() && this.CurrentState == State.EivFileGenerated;
        }

        protected override void GoToStateAfterFinish()
        {
            this.CurrentState = State.FinalState;
        }

        protected override IEnumerable<Tuple<string, string>> GetData()
        {
            foreach (var pair in base.GetData())
            {
                yield return pair;
            }

            yield return TupleSerialization.CreateTupleForEnum(Strings.State, this.CurrentState);

            // Mirrors the read condition in the restoring constructor, so the two sides agree on
            // whether a file name pair is present.
            if (this.CurrentState >= State.EivFileGenerated)
            {
                var fileName = this.EivFile.Name;
                yield return TupleSerialization.CreateTupleForString(Strings.EivFile, fileName);
            }
        }

        private static FileInfo GetEivFile(DirectoryInfo folder)
        {
            return Tools.GetFileInfo(folder, "declaration.eiv");
        }

        /// <summary>
        /// GetData, the restoring constructor and both state checks compare these members with
        /// &gt;=, so inserting a new member changes which states count as having a file.
        /// </summary>
        public enum State
        {
            InitialState,
            EivFileGenerated,
            FinalState,
        }

        /// <summary>
        /// These keys label the persisted pairs. Renaming one means saved cases can no longer be
        /// read back.
        /// </summary>
        private static class Strings
        {
            public static readonly string State = "State";
            public static readonly string EivFile = "Eiv file";
        }
    }
}
