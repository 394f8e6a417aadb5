/*
 * Declares storage of bank records keyed by Guid. SetBank takes the whole IBank, and
 * GetBankIfExists maps an IBank value back to a nullable Guid.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Account;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Account
{
    public interface IBankEngine
    {
        void SetBank(IUserConfig config, IBank bank);
        void DeleteBank(IUserConfig config, Guid bankId);

        IBank GetBank(IUserConfig config, Guid bankId);
        IEnumerable<IBank> GetAllBanks(IUserConfig config);
        bool BankExists(IUserConfig config, Guid bankId);
        Guid? GetBankIfExists(IUserConfig config, IBank bank);
    }
}
