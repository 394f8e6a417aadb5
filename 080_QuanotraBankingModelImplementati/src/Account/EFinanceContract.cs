/*
 * Represents an EFinance transmission contract as an immutable object. The constructor passes the
 * shared contract fields to TransmissionContract with the contract type fixed to
 * ContractType.EFinance. The login method, EFinance number and user id are kept in get-only
 * properties. Changing the password-stored flag gives a new instance and leaves this one as it
 * was.
 */
using Quanotra.Banking.Model.Account;

using System;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class EFinanceContract : TransmissionContract, IEFinanceContract
    {
        public EFinanceContract(
            Guid identification,
            Guid bankId,
            string title,
            bool? desactivated,
            bool passwordStored,
            EFinanceLoginMethod loginMethod,
            string eFinanceNumber,
            string userId)
            : base(
                  identification,
                  ContractType.EFinance,
                  bankId,
                  title,
                  desactivated,
                  passwordStored)
        {
            this.LoginMethod = loginMethod;
            this.EFinanceNumber = eFinanceNumber;
            this.UserId = userId;
        }

        /// <summary>
        /// Copies every field of this contract except the password-stored flag into a new
        /// EFinanceContract. Callers must use the returned object, because the original still holds
        /// its old flag.
        /// </summary>
        public override ITransmissionContract WithPasswordStored(bool passwordStored)
        {
            return new EFinanceContract(
                this.Identification,
                this.BankId,
                this.Title,
                this.Desactivated,
                passwordStored,
                this.LoginMethod,
                this.EFinanceNumber,
                this.UserId);
        }

        public EFinanceLoginMethod LoginMethod
        {
            get;
        }

        public string EFinanceNumber
        {
            get;
        }

        public string UserId
        {
            get;
        }
    }
}
