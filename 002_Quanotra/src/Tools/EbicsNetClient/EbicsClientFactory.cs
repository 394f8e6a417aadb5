using Quanotra.Tools.EbicsNetClient.Exceptions;
using Quanotra.Tools.EbicsNetClient.Wrappers;
using System;
using System.Globalization;

namespace Quanotra.Tools.EbicsNetClient {
    /// <summary>
    /// This factory allows the creation of a new EbicsClient
    /// The engine used is the wrapped java library
    /// </summary>
    public class EbicsClientFactory {
        /// <summary>
        /// Create an EbicsClient instance, specifying the different parameters
        /// </summary>
        /// <param name="locale">The locale to be used with the engine</param>
        /// <param name="softwareName">The name of the application which calls this wrapper</param>
        /// <param name="trace">Trace flag passed to the engine</param>
        /// <returns>An EbicsClient instance</returns>
        public IEbicsClient Create(string locale, string softwareName, bool trace) {
            // Any failure while parsing the locale or building the client, including a null
            // locale, is rethrown as EbicsUnknownException with the original error as the inner
            // exception.
            try {
                // Underscores are turned into dashes so "fr_CH" and "fr-CH" both split into two
                // parts.
                var splitted = locale.Replace("_", "-").Split('-');

                // Anything other than exactly two parts, such as "fr" or "de-CH-x", falls back to
                // fr-CH.
                if (splitted.Length != 2) {
                    Console.WriteLine(String.Format(CultureInfo.InvariantCulture, "Incorrect locale {0}. Using default fr-CH", locale));
                    splitted = "fr-CH".Split('-');
                }

                // Only "en" and "fr" are kept as they are; any other language becomes "en", while
                // the country is kept, so "de-CH" gives "en" and "CH".
                string language = (splitted[0] != "en" && splitted[0] != "fr") ? "en" : splitted[0];
                string country = splitted[1];

                return new JavaEbicsClient(language, country, softwareName, trace);
            }
            catch (Exception e) {
                throw new EbicsUnknownException("Cannot create ebics client", e);
            }
        }
    }
}
