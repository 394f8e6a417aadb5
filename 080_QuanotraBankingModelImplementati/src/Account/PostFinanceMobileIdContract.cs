/*
 * Models a transmission contract that carries an e-finance number and a user id, built on the
 * shared TransmissionContract base with the type fixed to PostFinanceMobileId and no deactivation
 * value. The stored-password flag is changed by building a new instance, not by editing this one.
 */
using Quanotra.Banking.Model.Account;

using System;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class PostFinanceMobileIdContract
        : TransmissionContract,
        IPostFinanceMobileIdContract
    {
        /// <summary>
        /// Passes null as desactivated in every case, so each instance made here, copies included,
        /// starts with that value unset.
        /// </summary>
        public PostFinanceMobileIdContract(
            Guid identification,
            Guid bankId,
            string title,
            bool passwordStored,
            string eFinanceNumber,
            string userId)
        : base (
            identification: identification,
            type: ContractType.PostFinanceMobileId,
            desactivated: null,
            bankId: bankId,
            title: title,
            passwordStored: passwordStored)
        {
            this.EFinanceNumber = eFinanceNumber;
            this.UserId = userId;
        }


        /// <summary>
        /// Builds a new contract from this one's values with only the flag swapped; the constructor
        /// resets desactivated to null in the copy.
        /// </summary>
        public override ITransmissionContract WithPasswordStored(bool passwordStored)
        {
            return new PostFinanceMobileIdContract(this.Identification,
                                                   this.BankId,
                                                   this.Title,
                                                   passwordStored,
                                                   this.EFinanceNumber,
                                                   this.UserId);
        }


        /// <summary>
        /// Both values are set once in the constructor and passed unchanged into copies.
        /// </summary>
        public string EFinanceNumber { get; }
        public string UserId { get; }
    }
}
