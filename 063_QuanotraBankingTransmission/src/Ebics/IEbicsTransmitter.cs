/*
 * Declares download, upload and acknowledge operations on an existing ILoginSession. Downloads
 * return ITransmissionPacket objects, and AckFile takes one of them back. An upload reports its
 * outcome as a bool.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Ebics
{
    public interface IEbicsTransmitter
    {
        /// <summary>
        /// The order type is given both as an EbicsOrderType and as a string, with a date range;
        /// isTest is false when omitted.
        /// </summary>
        Task<IEnumerable<ITransmissionPacket>> DownloadFiles(
            IUserConfig config,
            ILoginSession session,
            EbicsOrderType ebicsOrderType,
            string orderType,
            DateTime startDate,
            DateTime endDate,
            bool isTest = false);

        Task<bool> UploadPaymentFile(
            IUserConfig config,
            ILoginSession session,
            string orderType,
            IFile file,
            CancellationToken token);

        Task AckFile(
            IUserConfig config,
            ILoginSession session,
            ITransmissionPacket packet,
            CancellationToken token);
    }
}
