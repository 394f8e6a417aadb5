/*
 * Holds a file's name and content bytes. ToFile rebuilds an IFile from them through whichever
 * IFileFactory InterfaceProvider supplies, so a provider for that interface must be available
 * before the call.
 */
using Quanotra.Banking.Model.File;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Model.Implementation.File
{
  internal class SerializableFile :
    ISerializableFile
  {
    public SerializableFile(string fileName, byte[] content)
    {
      this.FileName = fileName;
      this.Content = content;
    }

    public IFile ToFile()
    {
      return InterfaceProvider.Provide<IFileFactory>().Create(this.FileName, this.Content);
    }

    public string FileName { get; }

    public byte[] Content { get; }
  }
}
