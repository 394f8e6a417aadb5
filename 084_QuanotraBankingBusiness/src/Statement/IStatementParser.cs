/*
 * Declares the parsing of a file classification into statement reports, with an optional callback
 * receiving progress as a double.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Statement;
using System;

namespace Quanotra.Banking.Business.Statement
{
  public interface IStatementParser
  {
    IParsingResult<IStatementReport> Parse(
      IUserConfig config,
      IFileClassification files,
      Action<double> onProgression = null);
  }
}
