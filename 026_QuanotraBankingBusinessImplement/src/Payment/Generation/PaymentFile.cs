/*
 * Wraps a generated pain.001 XML document together with its identification and definition, and
 * produces the final file bytes. The file name is derived from the identification, and
 * ExtractIdentificationFromFileName reverses that derivation. When the raw file is produced, the
 * document is serialized and then cleaned according to the ISO specification chosen at
 * construction. Epc gets full diacritic removal; any other or missing specification gets a fixed
 * character substitution.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentFile : IPaymentFile
    {
        /// <summary>
        /// The group is greedy and the suffix must end the name: for "a.b.pain.001.xml" the
        /// identification is "a.b".
        /// </summary>
        private static readonly Regex FileNamePattern = new Regex(@"^(.+)\.pain\.001\.xml$");

        public PaymentFile(
            string identification,
            XDocument content,
            IPaymentFileDefinition definition,
            IsoSpecifications? isoSpecifications)
        {
            this.FileName = PaymentFile.ConstructFileName(identification);
            this.Identification = identification;
            this.Definition = definition;
            this.Content = content;
            this.IsoSpecifications = isoSpecifications;
        }

        public IFile GenerateRawFile(IUserConfig config)
        {
            var xmlUtils = InterfaceProvider.Provide<IXmlUtils>();
            var fileFactory = InterfaceProvider.Provide<IFileFactory>();

            // Characters are replaced after serialization, so element text and attribute values
            // are affected alike. A null specification takes the non-Epc path.
            var content = xmlUtils.MakeUtf8String(this.Content);
            var filteredContent = this.IsoSpecifications.HasValue && this.IsoSpecifications.Value == Model.Payment.IsoSpecifications.Epc
                ? RemoveEpcDiacritics(content)
                : RemoveSicDiacritics(content);
            return fileFactory.Create(this.FileName, filteredContent.ToUTF8Bytes());
        }

        public static string ConstructFileName(string identification)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.pain.001.xml", identification);
        }

        /// <summary>
        /// Inverse of ConstructFileName: "order1.pain.001.xml" gives "order1". Any other name, such
        /// as "order1.xml", throws ArgumentException.
        /// </summary>
        public static string ExtractIdentificationFromFileName(string fileName)
        {
            var match = PaymentFile.FileNamePattern.Match(fileName);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            else
            {
                throw new ArgumentException("File name does not match the correct extension for a pain.001 file");
            }
        }

        public string FileName { get; }

        public string Identification { get; }

        public IPaymentFileDefinition Definition { get; }

        public XDocument Content { get; }

        private IsoSpecifications? IsoSpecifications { get; }

        private static string RemoveEpcDiacritics(string text)
        {
            return text.RemoveDiacritics();
        }

        private static string RemoveSicDiacritics(string text)
        {
            // The two arrays are paired by index ('Ø' becomes 'O', '°' becomes 'o'), so they must
            // keep the same length and order. Characters not listed, such as 'é', pass through
            // unchanged.
            var wrongCharacters = new[]
            {
                'Ã', 'Å', 'ã', 'å', 'Õ', 'Ø', 'õ', 'ø', 'ÿ', '°',
            };

            var correctCharacters = new[]
            {
                'A', 'A', 'a', 'a', 'O', 'O', 'o', 'o', 'y', 'o',
            };

            var j = 0;
            foreach (var c in wrongCharacters)
            {
                text = text.Replace(c, correctCharacters[j]);
                j++;
            }

            return text;
        }
    }
}
