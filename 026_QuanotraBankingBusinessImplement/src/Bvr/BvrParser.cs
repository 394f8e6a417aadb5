/*
 * Turns a classified batch of bank files into BVR notifications, along with a list of the files
 * that were skipped. Camt.054 v2, camt.054 v4 and camt.053 v4 XML files are deserialized up front.
 * Each group, plus the V11 files, then goes to its own format parser, and the items and ignored
 * files are joined in the order camt.053, camt.054 v2, camt.054 v4, V11. Progress is split into
 * four equal quarters in that same order. TIFF images are handled separately by stripping a prefix
 * from their names, and single V11 lines come from a generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Bvr.Parsers;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Bvr
{
    internal class BvrParser : IBvrParser
    {
        public IParsingResult<IBvrNotification> Parse(IUserConfig config, IFileClassification files, bool ignoreCamt53, Action<double> onProgression = null)
        {
            try
            {
                // The Select lambdas below add to this list as a side effect. This works because
                // each query is materialized with ToList straight away, so the list is filled
                // before the parsers run.
                var ignoredFiles = new List<IParsingFileError>();

                // Camt054 files with version "2" are read as camt.054 v2; files that fail to
                // deserialize are logged, listed as ignored and dropped from the batch.
                var camt054V2 = files
                    .OfFormat(FileFormats.Camt054, "2")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt054v2.DeserializeXmlFile<Resources.Camt054.V2.Document>(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, nameof(Business.Utils.ParsingError.Invalid), false));
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt.54 (v2) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // Same pattern as the camt.054 v2 block, but for version "4" files with the v4
                // serializer and document type.
                var camt054V4 = files
                    .OfFormat(FileFormats.Camt054, "4")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt054v4.DeserializeXmlFile<Resources.Camt054.V4.Document>(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, nameof(Business.Utils.ParsingError.Invalid), false));
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt.54 (v4) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // Camt.053 files with version "4" are deserialized the same way; bad ones are
                // logged and counted as ignored.
                var camt053V4 = files
                    .OfFormat(FileFormats.Camt053, "4")
                    .Select(file =>
                    {
                        try
                        {
                            return new DocumentFile(file.FileName, XmlSerializers.Instance.Camt053v4.DeserializeXmlFile<Resources.Camt053.V4.Document>(file));
                        }
                        catch (Exception e)
                        {
                            ignoredFiles.Add(new ParsingFileError(file.FileName, nameof(Business.Utils.ParsingError.Invalid), false));
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt.53 (v4) format and is ignored", file.FileName);
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

                            return null;
                        }
                    })
                    .Where(file => file != null)
                    .ToList();

                // V11 files are not pre-read here; the V11 parser receives the raw files selected
                // with a null version.
                var v11Files = files.OfFormat(FileFormats.V11, null);

                // Each parser reports 0..1, which is mapped into its own quarter of the overall
                // range. For example, camt.054 v4 at 0.5 reports 0.5 + 0.5 * 0.25 = 0.625. The
                // ignoreCamt53 flag is passed only to the camt.053 parser.
                var camt053v4Parsing = new BvrCamt053v4Parser().Parse(config, camt053V4, ignoreCamt53, value => onProgression?.Invoke(value * 0.25));

                var camt054v2Parsing = new BvrCamt054v2Parser().Parse(config, camt054V2, value => onProgression?.Invoke(0.25 + value * 0.25));

                var camt054v4Parsing = new BvrCamt054v4Parser().Parse(config, camt054V4, value => onProgression?.Invoke(0.5 + value * 0.25));

                var v11Parsing = new BvrV11Parser().Parse(config, v11Files, value => onProgression?.Invoke(0.75 + value * 0.25));

                var items = camt053v4Parsing.Items.Concat(camt054v2Parsing.Items).Concat(camt054v4Parsing.Items).Concat(v11Parsing.Items).ToList();

                // Deserialization failures collected above come first, followed by the files each
                // parser itself ignored.
                ignoredFiles = ignoredFiles.Concat(camt053v4Parsing.IgnoredFiles).Concat(camt054v2Parsing.IgnoredFiles).Concat(camt054v4Parsing.IgnoredFiles).Concat(v11Parsing.IgnoredFiles).ToList();

                return new ParsingResult<IBvrNotification>(items, ignoredFiles);
            }
            catch (Exception e)
            {
                // Per-file deserialization errors are caught inside the lambdas, so only failures
                // elsewhere (parsers, filtering, logging) reach this wrapper.
                throw new ProcessingException("Some of the received bvr files could not be processed", e);
            }
        }

        /// <summary>
        /// Only TIFF files are returned, each renamed through RenameBvImage; ToList forces the
        /// renaming to happen before the method returns.
        /// </summary>
        public IEnumerable<IFile> ExtractImages(IUserConfig config, IFileClassification classification, Action<double> onProgression = null)
        {
            return classification
                .OfFormat(FileFormats.Tiff, null)
                .Progress(onProgression, image => RenameBvImage(config, image))
                .ToList();
        }

        public IBvrNotification GenerateV11Line(IUserConfig config, IBvrNotification bvrNotification)
        {
            return new V11Generator().GenerateLine(config, bvrNotification);
        }

        private IFile RenameBvImage(IUserConfig config, IFile image)
        {
            var factory = InterfaceProvider.Provide<IFileFactory>();

            // The greedy ".+-" consumes up to the last hyphen that still leaves a ".tiff" tail. So
            // "a-b-c.tiff" becomes "c.tiff", while "scan.tiff" (no hyphen) or "x-y.TIFF" (case
            // differs) do not match.
            var match = ImageNamePattern.Match(image.FileName);

            if (match.Success)
            {
                var newFileName = match.Groups[1].Value;

                // The renamed file is built from the same content object; only the name changes.
                return factory.Create(newFileName, image.Content);
            }

            // Names that do not match are passed through as the same instance.
            return image;
        }

        private static readonly Regex ImageNamePattern = new Regex(@"^.+-(.+\.tiff)$");
    }
}
