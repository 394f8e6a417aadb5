using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Format
{
    /// <summary>
    /// Result of classification: the supported files with their detected format, and the
    /// unsupported file names wrapped as parsing errors.
    /// </summary>
    internal class FileClassification : IFileClassification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileClassification"/> class.
        /// Construction de la classification à partir des fichiers supportés, non-supportés et les définitions ddes paiements.
        /// </summary>
        /// <param name="supportedBusinessFiles">Fichiers supportés.</param>
        /// <param name="unsupportedFiles">Fichiers non identifiés.</param>
        public FileClassification(IEnumerable<BusinessFile> supportedBusinessFiles, IEnumerable<string> unsupportedFiles, IEnumerable<IPaymentFileDefinition> definitions = null)
        {
            this.SupportedBusinessFiles = supportedBusinessFiles;
            // Every unsupported file is reported as Unsupported with the non-blocking flag. The
            // Select is lazy, so each enumeration creates new error objects.
            this.UnsupportedFiles = unsupportedFiles.Select(fileName => new ParsingFileError(fileName, ParsingError.Unsupported.ToString(), false));
            this.Definitions = definitions;
            // Garder pour la compatibilité
            this.SupportedFiles = this.SupportedBusinessFiles.Select(file => file.File).ToList();
        }

        public IEnumerable<BusinessFile> SupportedBusinessFiles { get; }

        /// <summary>
        /// Gets or sets les fichiers supportés, pour chaque se trouvent son identification et type.
        /// </summary>
        public IEnumerable<IFile> SupportedFiles { get; }

        /// <summary>
        /// Gets or sets les fichiers non séréalisables ou avec identification définie non correspondante à l'enum FileFormats.
        /// </summary>
        public IEnumerable<IParsingFileError> UnsupportedFiles { get; }

        /// <summary>
        /// Null when the constructor gets no definitions, which is always the case from
        /// BvrClassifier.
        /// </summary>
        public IEnumerable<IPaymentFileDefinition> Definitions { get; }
    }
}
