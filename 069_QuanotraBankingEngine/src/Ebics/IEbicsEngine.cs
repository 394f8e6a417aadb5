/*
 * Contract for stored EBICS users, each addressed by an ebicsId Guid within the IUserConfig that
 * every member receives. CreateUser records the user, partner and bank together with a password.
 * Separate Save methods store the key store, the bank keys and the letters. ImportUser and
 * ExportUser move a user in and out through an IFile archive.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Ebics;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Ebics
{
    /// <summary>
    /// Read model of the EBICS users, their keys, letters and bank keys.
    /// </summary>
    public interface IEbicsEngine : IEngine
    {
        void CreateUser(IUserConfig config, Guid ebicsId, string password, IEbicsUser user, IEbicsPartner partner, IEbicsBank bank);
        void RestoreUser(IUserConfig config, Guid ebicsId);
        void SaveKeyStore(IUserConfig config, Guid ebicsId, IEbicsKeyStore keyStore);
        void SaveBankKeys(IUserConfig config, Guid ebicsId, IEbicsBankKeys bankKeys);
        void SaveLetters(IUserConfig config, Guid ebicsId, IEbicsLetters letters);
        void DeleteUser(IUserConfig config, Guid ebicsId);
        void ImportUser(IUserConfig config, Guid ebicsId, IFile archive);
        IFile ExportUser(IUserConfig config, Guid ebicsId);
        IEbicsUser GetUser(IUserConfig config, Guid ebicsId);
        IEbicsPartner GetPartner(IUserConfig config, Guid ebicsId);
        IEbicsBank GetBank(IUserConfig config, Guid ebicsId);
        IEbicsLetters GetLetters(IUserConfig config, Guid ebicsId);
        IEbicsKeyStore GetKeyStore(IUserConfig config, Guid ebicsId);
        IEbicsBankKeys GetBankKeys(IUserConfig config, Guid ebicsId);
        void UpdateLastSynchroDate(IUserConfig config, Guid ebicsId);
        bool IsActivated(IUserConfig config, Guid ebicsId);
        bool UserExists(IUserConfig config, Guid ebicsId);
        /// <summary>
        /// The only member not keyed by ebicsId: it takes user, partner and host id strings and
        /// returns a sequence of Guids.
        /// </summary>
        IEnumerable<Guid> GetExistingUsers(IUserConfig config, string userId, string partnerId, string hostId);
    }
}
