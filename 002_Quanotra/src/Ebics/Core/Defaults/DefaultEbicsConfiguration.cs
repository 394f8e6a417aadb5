using System.Globalization;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.Core.Text;
#if H003
namespace Quanotra.Ebics.V24.Core.Defaults
#else
namespace Quanotra.Ebics.Core.Defaults
#endif
{
    /// <summary>
    /// Configuration of a session: protocol settings, texts in the product's language, letters
    /// and tracing. Compiled into 002 (H004, EBICS 2.5) and 052 (H003, EBICS 2.4).
    /// </summary>
    public sealed class DefaultEbicsConfiguration : IConfiguration
    {
        public DefaultEbicsConfiguration(Product product, EbicsTracing tracing)
        {
            this.Product = product;
            this.Culture = new CultureInfo(product.LocaleName);
            this.Res = new Messages(this.Culture);
            this.Settings = new DefaultEbicsSettings();
            this.LetterManager = new Quanotra.Ebics.Core.Letters.DefaultLetterManager();
            this.TraceManager = new Quanotra.Ebics.Core.Defaults.DefaultTraceManager(tracing);
        }

        public IEbicsSettings Settings { get; }
        public ITextResources Res { get; }
        public Product Product { get; }
        public ILetterManager LetterManager { get; }
        public CultureInfo Culture { get; }
        public ITraceManager TraceManager { get; }
    }

    public sealed class DefaultEbicsSettings : IEbicsSettings
    {
        public string CountryCode => "CH";
        public string AuthenticationVersion => Quanotra.Ebics.Core.Configuration.Settings.AuthenticationVersion;
        public string EncryptionVersion => Quanotra.Ebics.Core.Configuration.Settings.EncryptionVersion;
        public int Revision => 1;
#if H003
        public string Version => "H003";
#else
        public string Version => "H004";
#endif
        public string SignatureVersion => Quanotra.Ebics.Core.Configuration.Settings.SignatureVersion;
        public EbicsCompression Compression => EbicsCompression.On;
    }
}
