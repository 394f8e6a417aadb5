/*
 * Keeps a file in memory as a name and a byte array; the factory creates such files directly or
 * round-trips them through Json.NET.
 */
using Newtonsoft.Json;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Base.Implementation.Utils
{
    internal sealed class MemoryFile : IFile
    {
        /// <summary>
        /// The array is stored as given, so later changes the caller makes to it show through
        /// Content.
        /// </summary>
        public MemoryFile(string fileName, byte[] content)
        {
            this.FileName = fileName;
            this.Content = content;
        }

        public string FileName { get; }

        public byte[] Content { get; }
    }

    /// <summary>
    /// In JSON the content is Base64, as Json.NET writes byte arrays.
    /// </summary>
    internal sealed class FileFactory : IFileFactory, IJsonSerializable<IFile>
    {
        public IFile Create(string fileName, byte[] content)
        {
            return new MemoryFile(fileName, content);
        }

        public IFile CreateFromJson(string json)
        {
            // MemoryFile has no parameterless constructor, so Json.NET calls this constructor,
            // matching fileName and content to the JSON properties by name, ignoring case.
            return JsonConvert.DeserializeObject<MemoryFile>(json);
        }

        public string ExportToJson(IFile file)
        {
            // Serializes the runtime object passed in, so any other IFile implementation writes
            // all of its own public properties.
            return JsonConvert.SerializeObject(file);
        }
    }
}
