/*
 * Turns classified files into notification reports. For each of four format and version pairs, it
 * deserializes the matching files, and a file that fails is recorded as ignored. Each surviving
 * list goes to its own parser together with the definitions, and each parser's progress is mapped
 * onto one quarter of the overall progress. The items from all four parsers are merged and grouped
 * into reports by INotificationReportFactory. The ignored files from deserialization and from the
 * parsers are returned with the reports. Any exception that escapes is wrapped in a
 * ProcessingException.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Notification.Parsers;
using Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Notification;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Notification;
using Quanotra.Banking.Model.Notification.Factories;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Notification
{
    internal class NotificationParser : INotificationParser
    {
        #region - INotificationParser Members -

        /// <summary>
        /// Precondition: files must be a FileClassification. If it is not, the as-casts below give
        /// null, reading Definitions throws, and the call ends in ProcessingException.
        /// onProgression may be null; every report then goes through ?.Invoke and does nothing.
        /// </summary>
        public IParsingResult<INotificationReport> Parse(IUserConfig config, IFileClassification files, Action<double> onProgression = null)
        {
            try
            {
                // Starts with deserialization failures only. It is reassigned further down once
                // the parsers' own ignored files are known.
                var ignoredFiles = new List<IParsingFileError>();

                // A file that fails here is logged, recorded as ignored with Invalid and
                // dropped, so one bad file does not stop the rest. ToList forces this now, before
                // ignoredFiles is read further down.
                var camt054v4 = files
                    .OfFormat(FileFormats.Camt054, "4")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt054v4.DeserializeXmlFile(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt.54 (v4) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, e, SeverityLevel.Error);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // Same per-file handling as the block above, for files tagged camt.054 version
                // "2". A bad file is logged and ignored, not fatal.
                var camt054v2 = files
                    .OfFormat(FileFormats.Camt054, "2")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt054v2.DeserializeXmlFile(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt.54 (v2) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, e, SeverityLevel.Error);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // Files tagged camt.053 version "4". A failure message here names camt.53 (v4), so
                // the log shows which serializer rejected the file.
                var camt053v4 = files
                    .OfFormat(FileFormats.Camt053, "4")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt053v4.DeserializeXmlFile(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt.53 (v4) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, e, SeverityLevel.Error);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // Files tagged camt.052 version "4", handled the same way as the three blocks
                // above.
                var camt052v4 = files
                    .OfFormat(FileFormats.Camt052, "4")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt052v4.DeserializeXmlFile(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt.52 (v4) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<Quanotra.Banking.Storage.Log.ILogger>().WriteLine(config, e, SeverityLevel.Error);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // If a parser reports progress from 0 to 1, this one fills 0 to 0.25 of the total.
                // For example, a report of 0.5 becomes 0.125.
                var parsedCamt054v4 = new NotificationCamt054v4Parser().Parse(
                    config,
                    camt054v4,
                    (files as FileClassification).Definitions,
                    value => onProgression?.Invoke(value * 0.25)
                    );

                // This parser is offset by 0.25. A report of 0.5 becomes 0.25 + 0.125 = 0.375, and
                // a report of 1 becomes 0.5.
                var parsedCamt054v2 = new NotificationCamt054v2Parser().Parse(
                    config,
                    camt054v2,
                    (files as FileClassification).Definitions,
                    value => onProgression?.Invoke(0.25 + (value * 0.25))
                    );

                // This parser covers 0.5 to 0.75. The four parsers run in sequence, so the overall
                // value rises monotonically as long as each parser's own value does.
                var parsedCamt053v4 = new NotificationCamt053v4Parser().Parse(
                    config,
                    camt053v4,
                    (files as FileClassification).Definitions,
                    value => onProgression?.Invoke(0.50 + (value * 0.25))
                    );

                // This is the last quarter; a report of 1 here gives an overall value of 1.
                var parsedCamt052v4 = new NotificationCamt052v4Parser().Parse(
                    config,
                    camt052v4,
                    (files as FileClassification).Definitions,
                    value => onProgression?.Invoke(0.75 + (value * 0.25))
                    );

                // Items are merged in a different order from the parse order: camt.053, then
                // camt.054 v2, then camt.054 v4, then camt.052. GroupBy emits groups in order of
                // each key's first appearance, so this order fixes the order of the reports.
                var notificationStatements = parsedCamt053v4.Items
                    .Concat(parsedCamt054v2.Items)
                    .Concat(parsedCamt054v4.Items)
                    .Concat(parsedCamt052v4.Items)
                    .ToList();

                // Deserialization failures come first, followed by the files each parser itself
                // chose to ignore, in the same format order as the items.
                ignoredFiles = ignoredFiles
                    .Concat(parsedCamt053v4.IgnoredFiles)
                    .Concat(parsedCamt054v2.IgnoredFiles)
                    .Concat(parsedCamt054v4.IgnoredFiles)
                    .Concat(parsedCamt052v4.IgnoredFiles)
                    .ToList()
                    ;

                // The factory is resolved once, here, and then reused for every group.
                var factory = InterfaceProvider.Provide<INotificationReportFactory>();

                // Items are grouped on their first and third tuple elements, and each group keeps
                // pairs of the second and fourth elements. For example, three items that share
                // elements 1 and 3 give one report built from three pairs. Two items that differ
                // in element 3 give two reports, even if element 1 is the same.
                return new ParsingResult<INotificationReport>(
                    notificationStatements
                        .GroupBy(
                            payment => (payment.Item1, payment.Item3),
                            payment => Tuple.Create(payment.Item2, payment.Item4)
                            )
                        .Select(g => factory.Create(g.Key.Item1, g.ToList(), g.Key.Item2))
                        .ToList(),
                    ignoredFiles);
            }
            catch (Exception e)
            {
                // This wraps anything thrown by the parsers, the grouping or the factory. Only
                // deserialization failures are softened into ignored files.
                throw new ProcessingException("Some of the received notification files could not be processed", e);
            }
        }

        #endregion
    }
}
