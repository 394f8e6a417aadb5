/*
 * Turns an IFile into a SerializableFile by taking its FileName and Content.
 * SerializableFile.ToFile goes the other way, through the registered IFileFactory.
 */
using System.IO;
using Quanotra.Banking.Model.File;
using Quanotra.Banking.Model.File.Factories;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;

namespace Quanotra.Banking.Model.Implementation.File.Factories
{
  internal class SerializableFileFactory :
    Factory<ISerializableFile, Implementation.File.SerializableFile>,
    ISerializableFileFactory
  {
    public ISerializableFile CreateFromFile(Base.Utils.IFile file)
    {
      return new Implementation.File.SerializableFile(file.FileName, file.Content);
    }
  }
}
