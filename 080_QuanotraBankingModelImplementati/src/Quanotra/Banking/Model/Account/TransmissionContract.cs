/*
 * Holds a transmission contract's fields in get-only properties that are set once in the
 * constructor, so an instance never changes after it is created.
 */
using System;

namespace Quanotra.Banking.Model.Account {
    internal abstract class TransmissionContract : ITransmissionContract {
        public TransmissionContract(
            Guid identification,
            ContractType type,
            Guid bankId,
            string title,
            bool? desactivated,
            bool passwordStored
        ) {
            Identification = identification;
            Type = type;
            BankId = bankId;
            Title = title;
            Desactivated = desactivated;
            PasswordStored = passwordStored;
        }

        public Guid Identification {
            get;
        }

        public ContractType Type {
            get;
        }

        public Guid BankId {
            get;
        }

        public string Title {
            get;
        }

        /// <summary>
        /// The value is nullable, so null is a third state besides true and false.
        /// </summary>
        public bool? Desactivated {
            get;
        }

        public bool PasswordStored {
            get;
        }

        /// <summary>
        /// No property can be reassigned, so changing the password flag means a subclass returns an
        /// ITransmissionContract instead of editing this instance.
        /// </summary>
        public abstract ITransmissionContract WithPasswordStored(
            bool passwordStored
        );
    }
}
