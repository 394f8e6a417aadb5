/*
 * Declares writing lines, a string or bytes to a path for a user config.
 */
using Quanotra.Banking.Base.Config;
using System.Collections.Generic;

namespace Quanotra.Banking.Storage.File
{
  public interface IFileWriter
  {
    void Write(IUserConfig config, string path, IEnumerable<string> lines, bool append = false);
    void Write(IUserConfig config, string path, string content, bool append = false);
    /// <summary>
    /// Unlike the text overloads, this byte overload takes no append flag.
    /// </summary>
    void Write(IUserConfig config, string path, byte[] content);
  }
}
