using System.Globalization;

namespace Quanotra.Ebics.Core.Interfaces
{
    /// <summary>
    /// Conveys all data required to connect to an EBICS bank.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Settings, text resources, letters, culture and tracing used by a session are all reached
        /// from here.
        /// </summary>
        IEbicsSettings      Settings { get; }
        ITextResources      Res { get; }
        Product             Product { get; }
        ILetterManager      LetterManager { get; }
        CultureInfo         Culture { get; }
        ITraceManager       TraceManager { get; }
    }
}
