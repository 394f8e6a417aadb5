/*
 * Holds the outcome of a statement import (rejected files with their errors, names of stored
 * files, and counts per element kind) and merges several outcomes into one. Merge keeps rejections
 * by priority, unions the stored names and joins the counts; Extract reads a count, defaulting to
 * zero.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class ProcessingResult
    {
        public ProcessingResult(IEnumerable<IParsingFileError> ignoredFiles, IEnumerable<string> alreadyProcessedFiles, Dictionary<string, int> processedElements)
        {
            IgnoredFiles = ignoredFiles;
            AlreadyProcessedFiles = alreadyProcessedFiles;
            ProcessedElements = processedElements;
        }

        public IEnumerable<IParsingFileError> IgnoredFiles { get; }
        public IEnumerable<string> AlreadyProcessedFiles { get; }
        public Dictionary<string, int> ProcessedElements { get; }

        public static ProcessingResult Merge(params ProcessingResult[] results)
        {
            // With no results the merge is empty; with a single one its sequences are reused as
            // they are.
            IEnumerable<IParsingFileError> ignoredFiles = !results.Any() ? new List<IParsingFileError>() : results.First().IgnoredFiles;

            if (results.Count() > 1)
            {
                foreach (var r in results.Skip(1))
                {
                    // A low-priority rejection survives only if every result so far rejected that
                    // file name, while high-priority ones from any result are kept. Example: A
                    // ignores x (low) and y (high), B ignores x and z (low); the merge keeps x and
                    // y, and z drops because A took it.
                    var lowPriorityFiles = r.IgnoredFiles.Where(file => !file.HighPriority).IntersectBy(ignoredFiles.Where(file => !file.HighPriority), file => file.FileName);
                    var highPriorityFiles = r.IgnoredFiles.Where(file => file.HighPriority).Concat(ignoredFiles.Where(file => file.HighPriority));
                    ignoredFiles = lowPriorityFiles.Concat(highPriorityFiles).DistinctifyBy(file => file.FileName).ToList();
                }
            }

            var alreadyProcessedFiles = results.SelectMany(result => result.AlreadyProcessedFiles).Distinct().ToList();
            // ToDictionary throws ArgumentException when two results carry the same key, such as
            // both holding "Statements".
            var processedElements = results.SelectMany(result => result.ProcessedElements).ToDictionary(pair => pair.Key, pair => pair.Value);

            return new ProcessingResult(ignoredFiles, alreadyProcessedFiles, processedElements);
        }

        public static ProcessingResult Empty => new ProcessingResult(new List<IParsingFileError>(), new List<string>(), new Dictionary<string, int>());
    }

    internal static class ProcessingResultExtensions
    {
        /// <summary>
        /// Returns 0 for a missing key instead of throwing.
        /// </summary>
        public static int Extract(this Dictionary<string, int> dict, string elementsKey)
        {
            if (dict.ContainsKey(elementsKey))
            {
                return dict[elementsKey];
            }
            return 0;
        }
    }

}
