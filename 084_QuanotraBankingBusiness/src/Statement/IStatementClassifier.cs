/*
 * Declares the sorting of input files for statement processing into supported and unsupported
 * ones, given the known payment file definitions.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Statement
{
  public interface IStatementClassifier
  {
    IFileClassification Classify(
      IUserConfig config,
      IEnumerable<IFile> files,
      IEnumerable<IPaymentFileDefinition> definitions);
  }
}
