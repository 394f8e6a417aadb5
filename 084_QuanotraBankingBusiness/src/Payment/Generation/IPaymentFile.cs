using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Payment;
using System.Xml.Linq;

namespace Quanotra.Banking.Business.Payment.Generation
{
    /// <summary>
    /// Interface principale pour la génération des fichiers de paiements.
    /// </summary>
    public interface IPaymentFile
    {
        /// <summary>
        /// Serialises Content into a file using the user's configuration.
        /// </summary>
        IFile GenerateRawFile(IUserConfig config);

        string Identification { get; }

        string FileName { get; }

        IPaymentFileDefinition Definition { get; }

        /// <summary>
        /// The XML document of the order; Identification and FileName describe it.
        /// </summary>
        XDocument Content { get; }
    }
}
