/*
 * Declares reading a file for a user config as text, lines, bytes or a checksum, and loading
 * resources by path without any config.
 */
using Quanotra.Banking.Base.Config;
using System.Text;

namespace Quanotra.Banking.Storage.File
{
  public interface IFileReader
  {
    string Read(IUserConfig config, string path);
    string[] ReadLines(IUserConfig config, string path);
    byte[] ReadBytes(IUserConfig config, string path);
    byte[] GetFileChecksum(IUserConfig config, string path);
    string GetTextResource(string resourcePath, Encoding? encoding = null);
    byte[] GetRawResource(string resourcePath);
  }
}
