/*
 * Holds the outcome of one synchronization step: the downloaded files, the processing result and
 * any renewed login session. Merge combines several outcomes into one, and Empty provides an
 * outcome with no files and no session.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Communication;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class SynchronizationResult
    {
        public SynchronizationResult(IEnumerable<DownloadedFile> downloadedFiles, ProcessingResult processing, ILoginSession renewedSession = null)
        {
            DownloadedFiles = downloadedFiles;
            Processing = processing;
            RenewedSession = renewedSession;
        }

        #region Properties

        public IEnumerable<DownloadedFile> DownloadedFiles { get; }
        public ProcessingResult Processing { get; }
        public ILoginSession RenewedSession { get; }

        #endregion

        #region Static methods

        /// <summary>
        /// Files from all results are joined and reduced by DistinctifyBy on the file name, so the
        /// same name appears only once. The processing results are combined by
        /// ProcessingResult.Merge in argument order.
        /// </summary>
        public static SynchronizationResult Merge(params SynchronizationResult[] results)
        {
            var downloadedFiles = results.SelectMany(result => result.DownloadedFiles).DistinctifyBy(file => file.Packet.File.FileName).ToList();
            var processingResults = results.Select(result => result.Processing).ToArray();
            // LastOrDefault picks the final result left after SkipLastWhile, whose predicate
            // targets results without a renewed session. When no result is left, the
            // null-conditional gives a null session.
            var renewedSession = results.SkipLastWhile(result => result.RenewedSession == null).LastOrDefault()?.RenewedSession;
            
            return new SynchronizationResult(downloadedFiles, ProcessingResult.Merge(processingResults), renewedSession);
        }

        /// <summary>
        /// A new empty result is built on each access.
        /// </summary>
        public static SynchronizationResult Empty => new SynchronizationResult(new List<DownloadedFile>(), ProcessingResult.Empty);

        #endregion
    }
}
