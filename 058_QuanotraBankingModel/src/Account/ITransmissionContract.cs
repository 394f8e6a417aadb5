using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The base of all transmission contracts: E-Finance, EBICS and CLX. Instances are immutable,
    /// so WithPasswordStored returns a new contract. Type tells which derived interface to cast to,
    /// and BankId links the contract to an IBank identification.
    /// </summary>
    public interface ITransmissionContract
    {
        /// <summary>
        /// Create a new contract identical to this one, but with a new PasswordStored value.
        /// </summary>
        ITransmissionContract WithPasswordStored(bool passwordStored);

        /// <summary>
        /// This contract's unique identifier.
        /// </summary>
        Guid Identification { get; }

        /// <summary>
        /// Indicates if it's an E-Finance Legacy or Mobile ID or Ebics contract.
        /// </summary>
        ContractType Type { get; }

        /// <summary>
        /// The service provider (bank) unique identifier.
        /// </summary>
        Guid BankId { get; }

        /// <summary>
        /// The user specified contract description in addition to contract number.
        /// </summary>
        string Title { get; }
        
        /// <summary>
        /// Whether or not the the transmission contract will be disabled in the user interface.
        /// </summary>
        bool? Desactivated { get; }

        /// <summary>
        /// Whether of not there is an ENC protected password associated with this contract.
        /// </summary>
        bool PasswordStored { get; }
    }

}
