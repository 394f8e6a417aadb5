/*
 * Recovers identifications from pain.001 file names and validates generated payment documents
 * against a bundled XSD. Naming is delegated to PaymentFile and schema checking to IXmlUtils. Any
 * validation failure reaches callers as a single exception type.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.File;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal class PaymentFileFactory : IPaymentFileFactory
    {
        /// <summary>
        /// TargetNamespace is used for Epc, and SixTargetNamespace for any other or missing
        /// specification. Both must equal the namespaces XmlExtensions writes into documents, or
        /// validation rejects otherwise correct output.
        /// </summary>
        private static readonly string TargetNamespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
        private static readonly string SixTargetNamespace = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";

        public string GetIdentificationFromFileName(string fileName)
        {
            // Throws ArgumentException for names without the .pain.001.xml suffix.
            return PaymentFile.ExtractIdentificationFromFileName(fileName);
        }

        /// <summary>
        /// The XSD resource and its target namespace are chosen by specification, the namespace
        /// the generator wrote. Any failure, including a missing resource, is rethrown as
        /// XmlValidationException.
        /// </summary>
        public void ValidatePaymentFile(IUserConfig config, IPaymentFile file, IsoSpecifications? isoSpecifications)
        {
            try
            {
                var painSchema = InterfaceProvider.Provide<IFileReader>().GetTextResource(
                    isoSpecifications.HasValue && isoSpecifications.Value == IsoSpecifications.Epc
                    ? "pain.001-epc.xsd"
                    : "pain.001.xsd");

                InterfaceProvider.Provide<IXmlUtils>().Validate(
                    file.Content,
                    painSchema,
                    isoSpecifications.HasValue && isoSpecifications.Value == IsoSpecifications.Epc
                    ? PaymentFileFactory.TargetNamespace
                    : PaymentFileFactory.SixTargetNamespace);
            }
            catch (Exception ex)
            {
                throw new XmlValidationException("Generated xml file not valid. Please check every field, remove the incorrect payments and try again", ex);
            }
        }
    }
}
