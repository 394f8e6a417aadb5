using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using System;

namespace Quanotra.Banking.Engine.Payment
{
    /// <summary>
    /// Keeps the raw payment file of an order.
    /// </summary>
    public interface IRawPaymentFileEngine : IEngine
    {
        void SetRawFile(IUserConfig config, Guid orderId, IFile rawFile);
        void DeleteRawFile(IUserConfig config, Guid orderId);
        bool RawFileExists(IUserConfig config, Guid orderId);
    }
}
