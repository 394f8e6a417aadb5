/*
 * Declares parsing of classified status report files into tuples of a string, a Guid, a validation
 * report and strings, with an optional callback that receives progress as a Double.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Validation;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.StatusReport
{
    public interface IStatusReportParser
	{
        public IParsingResult<(String, Guid, IValidationReport, IEnumerable<String>)> Parse(IUserConfig config, IFileClassification files, Action<Double>? onProgression = null);
    }
}
