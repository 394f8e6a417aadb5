/*
 * Builds a serializable file from an IFile, with JSON conversion support.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Model.File.Factories
{
    public interface ISerializableFileFactory : IJsonSerializable<ISerializableFile>
    {
        ISerializableFile CreateFromFile(IFile file);
    }
}
