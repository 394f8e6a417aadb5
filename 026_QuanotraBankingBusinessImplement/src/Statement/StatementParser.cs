/*
 * Turns the classified statement files into a single list of statement reports. Version 4 camt.053
 * files are deserialized first, then camt.052 files, each with its own serializer into
 * DocumentFile objects; both steps add their failures to one shared list of ignored files. Each
 * list then goes to its format parser, with camt.053 driving the first half of the progress
 * callback and camt.052 the second. Parsed items and ignored files are joined in that same order.
 * Any exception escaping these steps is rethrown as a ProcessingException that keeps the original
 * as its inner exception.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Statement.Parsers;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Statement
{
    /// <summary>
    /// Deserializes the statements StatementClassifier kept (camt.053 and camt.052, version 4) and
    /// parses each format; a file that does not deserialize is ignored as Invalid.
    /// </summary>
    internal class StatementParser : IStatementParser
    {
        public IParsingResult<IStatementReport> Parse(IUserConfig config, IFileClassification files, Action<double> onProgression = null)
        {
            try
            {
                var ignoredFiles = new List<IParsingFileError>();
                var camt053 = Deserialize(config, files, FileFormats.Camt053, XmlSerializers.Instance.Camt053v4, ignoredFiles);
                var camt052 = Deserialize(config, files, FileFormats.Camt052, XmlSerializers.Instance.Camt052v4, ignoredFiles);

                // Each format fills half of the progress range.
                var parsed053 = new StatementCamt053v4Parser().Parse(config, camt053, value => onProgression?.Invoke(value * 0.5));
                // Maps the camt.052 parser's own progress onto the upper half. For example, a
                // progress of 0.4 reports 0.5 + 0.2 = 0.7. The null-conditional call does nothing
                // when no callback was given.
                var parsed052 = new StatementCamt052v4Parser().Parse(config, camt052, value => onProgression?.Invoke(0.5 + value * 0.5));

                return new ParsingResult<IStatementReport>(
                    parsed053.Items.Concat(parsed052.Items).ToList(),
                    ignoredFiles.Concat(parsed053.IgnoredFiles).Concat(parsed052.IgnoredFiles).ToList());
            }
            catch (Exception e)
            {
                throw new ProcessingException("Some of the received statement files could not be processed", e);
            }
        }

        private static List<DocumentFile> Deserialize(IUserConfig config, IFileClassification files, FileFormats format, System.Xml.Serialization.XmlSerializer serializer, List<IParsingFileError> ignoredFiles)
        {
            // ToList runs the lazy query at once, so ignoredFiles is complete when this method
            // returns and before the parsers run.
            return files
                .OfFormat(format, "4")
                .Select(file =>
                {
                    try
                    {
                        return new DocumentFile(file.FileName, serializer.DeserializeXmlFile(file));
                    }
                    catch (Exception e)
                    {
                        // A file that fails to deserialize is recorded and logged, then returned
                        // as null. The Where below drops it, and the remaining files still go on.
                        ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Statement - File {0} does not have a valid {1} format and is ignored", file.FileName, format);
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
                        return null;
                    }
                })
                .Where(file => file != null)
                .ToList();
        }
    }
}
