/*
 * Turns the Crp files of a file classification into accounting plan templates. The files go to
 * PlanParser, and its items and ignored files are copied into a new ParsingResult. Any exception
 * raised while selecting, parsing or copying is wrapped in a ProcessingException that keeps the
 * original as its inner exception.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.AccountingPlan.Parsers;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.Extensions;
using System;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.AccountingPlan
{
    /// <summary>
    /// Parses accounting plan files.
    /// </summary>
    internal class AccountingPlanParser
        : IAccountingPlanParser
    {
        /// <summary>
        /// Parses a set of files.
        /// </summary>
        /// <param name="config">User configuration.</param>
        /// <param name="files">Files classification.</param>
        /// <param name="onProgression">Action to execute when the progression changes.</param>
        /// <returns>
        /// Parsing result containing a list of <see cref="IAccountingPlanTemplate"/>.
        /// </returns>
        public IParsingResult<IAccountingPlanTemplate> Parse
        (
            IUserConfig config,
            IFileClassification files,
            Action<double> onProgression = null
        )
        {
            try
            {
                // Only Crp-format files are passed on. Files of any other format in the
                // classification are not parsed here.
                var fileClientFiles = files.OfFormat(FileFormats.Crp);

                var parser = new PlanParser();

                var parsedAccountingPlans = parser.Parse
                (
                    config: config,
                    files: fileClientFiles,
                    onProgression: onProgression
                );

                // Materializing the lists inside the try means that an exception raised while
                // enumerating the parser's results is wrapped as well.
                var accountingPlanTemplates = parsedAccountingPlans.Items.ToList();

                var ignoredFiles = parsedAccountingPlans.IgnoredFiles.ToList();

                return new ParsingResult<IAccountingPlanTemplate>
                (
                    items: accountingPlanTemplates,
                    ignoredFiles: ignoredFiles
                );
            }
            catch (Exception ex)
            {
                // Callers get one exception type for every failure, with the cause kept as the
                // inner exception.
                throw new Exceptions.ProcessingException("Some of the crp files could not be processed", ex);
            }
        }
    }
}
