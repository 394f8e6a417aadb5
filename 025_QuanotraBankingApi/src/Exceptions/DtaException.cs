using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    /// <summary>
    /// Error raised for payment-order problems, tagged with layer "Dta" and the enum member's name
    /// as its code.
    /// </summary>
    public class DtaException : BankingException
    {
        /// <summary>
        /// The code travels as its name, not its number, so renaming a member changes what clients
        /// receive.
        /// </summary>
        public DtaException(string message, Errors code, System.Exception innerException = null)
            : base(message, LayerInfo.Code, "Dta", code.ToString(), innerException)
        {
        }

        /// <summary>
        /// Values are fixed explicitly; keep existing numbers when adding members.
        /// </summary>
        public enum Errors
        {
            /// <summary>
            /// Paiement déjà existant. Si vous recevez cette erreur, c'est qu'il y a des opérations qui ne sont pas correctes
            /// et qu'il faut les supprimer. Contactez le support
            /// </summary>
            PaymentAlreadyExists = 0,

            /// <summary>
            /// l'id du compte passé en parramètre ne correspond pas à l'id du compte du paiement. Si cette erreur arrive,
            /// c'est qu'il faut s'assurer que l'id passé en paramètre n'est pas différent de l'id du compte du paiement
            /// </summary>
            AccountIdMissmatch = 1,
        }
    }
}
