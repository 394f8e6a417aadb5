/*
 * Finds the synchronization mandate that covers the user's accounting file, and rewrites exchange
 * files before a synchronization run. LoadMandate searches for the mandate from the directory of
 * the config's file path. It treats "not present in any mandate" as a null result, and it requires
 * a logged-in account for private mandates that are not GestionPE. Every failure in LoadMandate
 * goes through HandleSynchroError, which either dispatches a warning code or throws an API
 * exception. DeaccountAll and ReaccountAll ask the CRB manager for exchange files derived from the
 * .crb file beside the config's file, write them into that directory, and synchronize only when at
 * least one file came back. All callers share one instance, reached through Instance.
 */
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Synchro.Exception;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Mandatheque.Store.Storage;
using Obretec.Synchro.Model;
using Login.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    class MandateHelper
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the private constructor leaves Instance as
        /// the only way to obtain an object.
        /// </summary>
        private static MandateHelper instance;
        public static MandateHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MandateHelper();
                }
                return instance;
            }
        }

        private MandateHelper() { }

        /// <summary>
        /// Returns null when no mandate contains fileId. When throwException is false, it also
        /// returns null on any failure, after dispatching a warning and logging. When
        /// throwException is true, a failure surfaces as the SynchroException or NetworkException
        /// chosen by HandleSynchroError.
        /// </summary>
        public IAmandineMandateInfo LoadMandate(ProcessingContext context, string fileId, bool throwException = false)
        {
            try
            {
                // The mandate is searched from this path's directory. A blank path raises
                // ArgumentNullException, which the outer catch turns into the unknown-error
                // warning or exception.
                if (string.IsNullOrWhiteSpace(context.Config.FilePath))
                {
                    throw new ArgumentNullException("FilePath", "FilePath param of UserConfig cannot be null when loading mandate");
                }

                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                IAmandineMandateInfo mandate = null;
                try
                {
                    mandate = AmandineClient.FindMandate(fileId, path: fileSystem.GetDirectoryName(context.Config.FilePath)).RunSync();
                }
                catch (System.Exception ex)
                {
                    // Only a SyncException with ErrorCode.Mandate whose message contains "not
                    // present in any mandate" is swallowed, which leaves mandate null. Any other
                    // error, including a Mandate error with a different message, is rethrown to
                    // the outer catch.
                    if (!(ex is Quanotra.Synchro.Exception.SyncException) || (ex as Quanotra.Synchro.Exception.SyncException).ErrorCode != Quanotra.Synchro.Exception.ErrorCode.Mandate || !ex.Message.Contains("not present in any mandate"))
                    {
                        throw;
                    }
                }

                // A GestionPE mandate skips both the mandate-info lookup and the login check.
                if (mandate != null && !IsGestionPE(mandate))
                {
                    var mandateInfo = AmandineClient.GetMandateInfo(mandate.ConfigId).RunSync();
                    if (mandateInfo != null && mandateInfo.Type == MandateType.Private)
                    {
                        var synchroAccountClient = new AccountClient();

                        // User has to be logged to local mandates
                        if (!synchroAccountClient.IsLogged())
                        {
                            // HandleSynchroError maps this code to the SynchroUnloggedAccount
                            // warning, or to an UnloggedAccount SynchroException.
                            throw new Quanotra.Synchro.Exception.SyncException("User not logged in", Quanotra.Synchro.Exception.ErrorCode.UserNotLoggedIn);
                        }
                    }
                }


                return mandate;
            }
            catch (System.Exception ex)
            {
                // When throwException is true this call always throws, so the logging and the null
                // return below run only on the warning path. The mandate is passed as null, so
                // warnings that carry a mandate name send an empty string.
                this.HandleSynchroError(null, ex, context.DispatchWarning, throwException);
                if (!throwException)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error retrieving the mandate info for {0}", fileId);
                    InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, ex.GetFullMessage());
                }

                return null;
            }
        }

        /// <summary>
        /// For an ordinary mandate the result is whether the shared config has any folder with
        /// ProcessorType BvrXml, and crbFileName plays no part. For GestionPE it looks for a local
        /// path whose GetExtension result equals "crb" and which does not end with crbFileName. For
        /// example, paths "a.crb" and "b.crb" with crbFileName "b.crb" give true.
        /// </summary>
        public bool IsAnotherCrbAlreadyAttached(ProcessingContext context, IAmandineMandateInfo mandate, string crbFileName)
        {
            if (!this.IsGestionPE(mandate))
            {
                return AmandineClient.GetMandateInfo(mandate.ConfigId).RunSync().Shared.Folders.Any(f => f.ProcessorType == ProcessorType.BvrXml);
            }
            else
            {
                IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem>();
                return mandate.LocalFilePaths.Where(path => fileSystem.GetExtension(path) == "crb" && !path.EndsWith(crbFileName)).Any();
            }
        }

        public bool IsGestionPE(IAmandineMandateInfo mandate)
        {
            // GestionPE is recognized only by the "@GestionPE" suffix on ConfigId; a null mandate
            // gives false.
            return mandate != null && mandate.ConfigId.EndsWith("@GestionPE");
        }

        /// <summary>
        /// Both operations pass all=true and differ only in the last flag: true here, false in
        /// ReaccountAll. That flag goes straight to GetExchangeFiles.
        /// </summary>
        public void DeaccountAll(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate)
        {
            this.PerformAllExchangeFilesOperation(context, synchroUrl, mandate, true, true);
        }

        public void ReaccountAll(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate)
        {
            this.PerformAllExchangeFilesOperation(context, synchroUrl, mandate, true, false);
        }

        public Tuple<IEnumerable<IFile>, long> ReceiveFilesFromMandate(IUserConfig config, System.Action<WarningCode, string> dispatchWarning, ISettings settings)
        {
            return new Tuple<IEnumerable<IFile>, long>(new List<IFile>(), 0);
        }

        public void AddFilesToMandate(IUserConfig config, IEnumerable<IFile> files, System.Action<WarningCode, string> dispatchWarning, ISettings settings)
        {
        }

        public void SetSequenceId(IUserConfig config, ISettings settings, long seqId)
        {
        }

        private long GetSequenceId(IUserConfig config, ISettings settings)
        {
            var value = settings.Get("SynchroSequenceId");

            if (value == null)
            {
                return 0;
            }

            return long.Parse(value);
        }

        /// <summary>
        /// The .crb path replaces the extension of the config's file, so "Books.xyz" in some
        /// directory becomes "Books.crb" in that same directory. Each exchange file is written into
        /// that directory under its own FileName.
        /// </summary>
        private void PerformAllExchangeFilesOperation(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate, bool all, bool empty)
        {
            var statementEngine = context.Provider.Get<IStatementEngine>();
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileWriter = InterfaceProvider.Provide<IFileWriter>();

            string directoryPath = fileSystem.GetDirectoryName(context.Config.FilePath);
            string fileName = fileSystem.GetFileNameWithoutExtension(context.Config.FilePath) + ".crb";
            string crbFileName = fileSystem.CombinePath(directoryPath, fileName);

            // The starting date is passed as the raw settings string. ToList materializes the
            // files once, so the write loop and the Any check below see the same set.
            var files = statementEngine.GetCrbManager().GetExchangeFiles(crbFileName, context.Settings.Get("Reconciliation.StartingDate"), all, empty).ToList();
            foreach (var file in files)
            {
                fileWriter.Write(context.Config, fileSystem.CombinePath(directoryPath, file.FileName), file.Content);
            }

            // With no exchange files, no synchronization is started.
            if (files.Any())
            {
                SynchroHelper.Instance.Synchronize(context, synchroUrl, mandate);
            }
        }

        private string EncodeFileName(IFile file)
        {
            var encoder = InterfaceProvider.Provide<IHashEncoder>();
            return file.FileName + "." + encoder.EncodeWithSha256(file.Content);
        }

        private string DecodeFileName(string filename)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            return fileSystem.GetFileNameWithoutExtension(filename);
        }

        /// <summary>
        /// In warning mode, each recognized SyncException code dispatches its own WarningCode and
        /// returns. Unmapped codes and exceptions that are not SyncException fall through to
        /// SynchroUnknownError, with the full message and stack trace. In throw mode the same codes
        /// map to exceptions that wrap ex as the inner exception, and everything else becomes an
        /// UnknownError SynchroException.
        /// </summary>
        private void HandleSynchroError(IAmandineMandateInfo mandate, System.Exception ex, System.Action<WarningCode, string> dispatchWarning, bool throwException = false)
        {
            if (!throwException)
            {
                if (ex is Quanotra.Synchro.Exception.SyncException)
                {
                    var syncError = (ex as Quanotra.Synchro.Exception.SyncException).ErrorCode;
                    switch (syncError)
                    {
                        case Quanotra.Synchro.Exception.ErrorCode.WithoutMandate:
                            dispatchWarning(WarningCode.SynchroLocalMandate, mandate?.Name ?? "");
                            return;

                        case Quanotra.Synchro.Exception.ErrorCode.Mandate:
                            dispatchWarning(WarningCode.SynchroFileMoved, mandate?.Name ?? "");
                            return;

                        // A missing 7-Zip component is reported as the same unavailability as a
                        // network problem.
                        case Quanotra.Synchro.Exception.ErrorCode.Dot7ZipNotAvailable:
                        case Quanotra.Synchro.Exception.ErrorCode.NetworkProblem:
                            dispatchWarning(WarningCode.SynchroUnavailable, "");
                            return;

                        case Quanotra.Synchro.Exception.ErrorCode.UserNotLoggedIn:
                            dispatchWarning(WarningCode.SynchroUnloggedAccount, "");
                            return;
                    }
                }

                dispatchWarning(WarningCode.SynchroUnknownError, ex.GetFullMessage() + System.Environment.NewLine + ex.StackTrace);
            }
            else
            {
                if (ex is Quanotra.Synchro.Exception.SyncException)
                {
                    var syncError = (ex as Quanotra.Synchro.Exception.SyncException).ErrorCode;
                    switch (syncError)
                    {
                        case Quanotra.Synchro.Exception.ErrorCode.WithoutMandate:
                            throw new SynchroException("Mandate is local", SynchroException.Errors.LocalMandate, ex);

                        case Quanotra.Synchro.Exception.ErrorCode.Mandate:
                            throw new SynchroException("File has been moved an needs to be migrated", SynchroException.Errors.FileMoved, ex);

                        case Quanotra.Synchro.Exception.ErrorCode.Dot7ZipNotAvailable:
                        case Quanotra.Synchro.Exception.ErrorCode.NetworkProblem:
                            throw new NetworkException("No internet connection", NetworkException.Errors.MissingConnection, ex);

                        case Quanotra.Synchro.Exception.ErrorCode.UserNotLoggedIn:
                            throw new SynchroException("User in not logged in", SynchroException.Errors.UnloggedAccount, ex);
                    }
                }

                throw new SynchroException("An unknown error has been received from Synchro", SynchroException.Errors.UnknownError, ex);
            }
        }
    }
}
