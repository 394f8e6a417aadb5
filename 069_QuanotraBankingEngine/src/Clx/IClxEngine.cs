/*
 * Contract for stored CLX accesses, each keyed by a Guid within the IUserConfig passed to every
 * member. GetExistingAccesses looks up ids by client id and contract number, and UpdateAccess
 * takes the whole access object instead of an id.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Clx;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Clx
{
    /// <summary>
    /// Read model of the CLX accesses.
    /// </summary>
    public interface IClxEngine : IEngine
    {
        void CreateAccess(IUserConfig config, Guid accessId, string clientId, string contractNumber);
        void DeleteAccess(IUserConfig config, Guid accessId);
        void UpdateAccess(IUserConfig config, IClxAccess access);
        IClxAccess GetAccess(IUserConfig config, Guid accessId);
        IEnumerable<Guid> GetExistingAccesses(IUserConfig config, string clientId, string contractNumber);
        bool AccessExists(IUserConfig config, Guid accessId);
    }
}
