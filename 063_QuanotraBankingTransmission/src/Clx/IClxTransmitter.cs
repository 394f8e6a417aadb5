/*
 * Declares download, upload and acknowledge calls for the contract, each taking the current
 * ILoginSession and handing one back. Downloads pair a session with every packet, uploads pair one
 * with a bool, and AckFile returns one alone. Callers can therefore carry the returned session
 * into the next call. Only upload and acknowledge accept a CancellationToken.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Clx
{
    public interface IClxTransmitter
    {
        Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession>>> DownloadAllFiles(
            IUserConfig config,
            ILoginSession session,
            string contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string publicClientSecret,
            IClxAccess access,
            string softwareVersion);

        /// <summary>
        /// Same inputs as DownloadAllFiles plus a params list, so zero, one or many IBANs can be
        /// passed as separate arguments.
        /// </summary>
        Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession>>> DownloadIbansFiles(
            IUserConfig config,
            ILoginSession session,
            string contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string publicClientSecret,
            IClxAccess access,
            string softwareVersion,
            params string[] ibans);

        Task<Tuple<ILoginSession, bool>> UploadPaymentFile(
            IUserConfig config,
            ILoginSession session,
            string contractNumber,
            string iban,
            IFile file,
            IClxAccess access,
            string clientId,
            string publicClientSecret,
            string softwareVersion,
            CancellationToken token);

        /// <summary>
        /// Takes an ITransmissionPacket of the kind the download methods return, tying
        /// acknowledgement to a prior download.
        /// </summary>
        Task<ILoginSession> AckFile(
            IUserConfig config,
            ILoginSession session,
            IClxAccess access,
            ITransmissionPacket packet,
            string clientId,
            string publicClientSecret,
            string softwareVersion,
            CancellationToken token);
    }
}
