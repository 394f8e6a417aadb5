/*
 * Declares the parsing of a file classification into notification reports, with an optional
 * callback receiving progress as a double.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Notification;
using System;

namespace Quanotra.Banking.Business.Notification
{
  public interface INotificationParser
  {
    IParsingResult<INotificationReport> Parse(
      IUserConfig config,
      IFileClassification files,
      Action<double> onProgression = null);
  }
}
