/*
 * Declares file transfer over an existing ILoginSession: downloading, uploading payment files and
 * acknowledging packets.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.PostFinance
{
    public interface IPostFinanceTransmitter
    {
        /// <summary>
        /// Packets come as an observable push stream rather than one awaited result.
        /// </summary>
        IObservable<ITransmissionPacket> DownloadFiles(IUserConfig config, ILoginSession session, FileType fileType, bool downloadArchived);
        Task<bool> UploadPaymentFile(IUserConfig config, ILoginSession session, IFile file, string label, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Takes a packet of the type that DownloadFiles emits.
        /// </summary>
        Task AckFile(IUserConfig config, ILoginSession session, ITransmissionPacket packet, CancellationToken token = default(CancellationToken));
    }
}
