using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Payment.Generation
{
    /// <summary>
    /// Interface destinée à la génération des fichiers de paiements, peu importe leur format.
    /// </summary>
    public interface IPaymentFileFactory
    {
        /// <summary>
        /// Valide qu'un fichier respecte bien les valeurs attendues par l'ISO.
        /// </summary>
        /// <param name="file">Le fichier de paiements à valider</param>
        /// <param name="isoSpecifications">La version d'ISO à valider</param>
        /// <exception cref="Exceptions.ValidationException">Le fichier ne respecte pas les règles de validation ISO.</exception>
        void ValidatePaymentFile(IUserConfig config, IPaymentFile file, IsoSpecifications? isoSpecifications);

        /// <summary>
        /// Obtient l'identification d'un fichier d'ordre de paiement à partir du nom de fichier.
        /// </summary>
        string GetIdentificationFromFileName(string fileName);
    }
}
