/*
 * Declares download, upload and acknowledge calls on an existing ILoginSession. It also declares
 * the two single-string holders that IEFinanceSigner's login phase 1 methods return.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.PostFinance
{
    public interface IEFinanceTransmitter
    {
        /// <summary>
        /// Selects files by FileType and may include archived ones; it takes no CancellationToken.
        /// </summary>
        Task<IEnumerable<ITransmissionPacket>> DownloadFiles(
            IUserConfig config,
            ILoginSession session,
            FileType fileType,
            bool downloadArchived);

        /// <summary>
        /// Sends the file together with a label string and reports the outcome as a bool.
        /// </summary>
        Task<bool> UploadPaymentFile(
            IUserConfig config,
            ILoginSession session,
            IFile file,
            string label,
            CancellationToken token);

        Task AckFile(
            IUserConfig config,
            ILoginSession session,
            ITransmissionPacket packet,
            CancellationToken token);
    }
    /// <summary>
    /// Its Key string is returned by PostFinanceAppLoginPhase1 and consumed by
    /// PostFinanceAppLoginPhase2.
    /// </summary>
    public interface IPostFinanceAppSession
    {
        string Key { get; }
    }

    public interface IPostFinanceIdLoginChallenge
    {
        string Challenge { get; }
    }
}
