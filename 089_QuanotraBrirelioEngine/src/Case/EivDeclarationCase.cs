/*
 * Handles a declaration that is produced as an offline EIV file instead of being uploaded.
 * GenerateEivFile runs the upload request through an offline web service into declaration.eiv in
 * the case folder and moves the case to EivFileGenerated. The EIV file name is serialized and read
 * back only once that state is reached. It also serves as the upload request soap file for the
 * base class. Upload, data accept and data release are always refused, leaving substitution and
 * finish as the valid steps after generation.
 */
using Quanotra.Brirelio.Model;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Quanotra.Brirelio.Engine.Case
{
    public sealed class EivDeclarationCase : AbstractCase
    {
        internal EivDeclarationCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            IEnumerator<Tuple<string, string>> data,
            int? revision)
            : base(engineFactory, folder, data, revision)
        {
            // The EIV file name is present only once the file has been generated, matching
            // GetSerializationDataHelper, so a case saved earlier has no such tuple to read.
            if (this.CurrentState >= CaseState.EivFileGenerated)
            {
                var fileName = TupleSerialization.ParseString(data, Strings.EivFile);
                this.EivFile = folder.GetFile(fileName);
            }
        }


        protected override IEnumerable<Tuple<string, string>> GetSerializationData()
        {
            return base.GetSerializationData().Concat(GetSerializationDataHelper());
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper()
        {
            if (CurrentState >= CaseState.EivFileGenerated)
            {
                yield return TupleSerialization.CreateTupleForString(Strings.EivFile, EivFile.Name);
            }
        }

        /// <summary>
        /// The EIV flow never uploads, so these three base steps are all blocked.
        /// </summary>
        public override bool IsStateValidForUpload()
        {
            return false;
        }

        public override bool IsStateValidForDataAccept()
        {
            return false;
        }

        public override bool IsStateValidForDataRelease()
        {
            return false;
        }

        /// <summary>
        /// Substitution stays allowed in EivFileGenerated and in any later state.
        /// </summary>
        public override bool IsStateValidForSubstitution()
        {
            return (!IsError && !IsSubstituted && CurrentState >= CaseState.EivFileGenerated);
        }

        public override bool IsStateValidForFinish()
        {
            return (!IsError && !IsSubstituted && CurrentState == CaseState.EivFileGenerated);
        }


        public override CaseType Type
        {
            get
            {
                return CaseType.EivDeclarationCase;
            }
        }


        public FileInfo EivFile { get; private set; }


        /// <summary>
        /// Requires the initial state on a case not in error, so it succeeds only once per case.
        /// </summary>
        public void GenerateEivFile()
        {
            if (IsError)
            {
                throw new InvalidOperationException("The case is in the error state");
            }

            if (!IsInitialState())
            {
                throw new InvalidOperationException("Invalid state");
            }

            var request = UploadRequestSaver.GetMessage();
            var engine = EngineFactory.CreateEngine(request.Version);

            var eivFile = GetEivFile(Folder);
            var webService = engine.BuildOfflineWebService(eivFile);
            // The request is saved again after the response document is produced, and
            // DeclarationId is then taken from its request context.
            request.GetResponseDocument(webService, true);
            UploadRequestSaver.Save();

            EivFile = eivFile;
            DeclarationId = request.RequestContext.RequestId;

            CurrentState = CaseState.EivFileGenerated;
            Serialize();
        }

        public override Data.ISubstitution CreateSubstitution()
        {
            var request = UploadRequestSaver.GetMessage();
            var subs = request.RequestContext.CreateSubstitution();
            return Data.Substitution.FromModel(subs);
        }

        
        /// <summary>
        /// Null until GenerateEivFile has run.
        /// </summary>
        protected override FileInfo UploadRequestSoapFile
        {
            get
            {
                return EivFile;
            }
        }


        private static class Strings
        {
            public const string EivFile = "Eiv file";
        }


        private static FileInfo GetEivFile(DirectoryInfo folder)
        {
            return folder.GetFile("declaration.eiv");
        }

        internal EivDeclarationCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            DateTime startTime,
            UploadRequest request,
            Data.ISubstitution substitution)
            : base(engineFactory, folder, startTime, request, substitution)
        {
            // A new case has no EIV file until GenerateEivFile runs.
            EivFile = null;
        }
    }
}
