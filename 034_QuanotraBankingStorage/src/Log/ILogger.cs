/*
 * Declares logging per user config for exceptions, formatted or plain messages, plus global and
 * crash output that takes no config.
 */
using Quanotra.Banking.Base.Config;
using System;

namespace Quanotra.Banking.Storage.Log
{
  public interface ILogger
  {
    /// <summary>
    /// Returns an ILogger, so further calls go to the returned instance.
    /// </summary>
    ILogger AsStateless();

    void WriteLine(IUserConfig config, Exception ex, int depth = 0);
    void WriteLine(IUserConfig config, string format, params object[] args);
    void WriteLine(IUserConfig config);
    void WriteLine(IUserConfig config, string message);

    void WriteGlobal(string format, params object[] args);

    void WriteCrash(Exception ex, string format, params object[] args);
    void WriteCrash(Exception ex, string message);
  }
}
