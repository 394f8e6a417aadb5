/*
 * Implements IReader by keeping the path and file system given at construction and passing both,
 * with ".ecs", to CommonReader.Read on each Read call.
 */
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Exchange
{
    public class EcsReader : IReader
    {
        private readonly string salxPath;
        private readonly IFileSystem fileSystem;

        public EcsReader(string salxPath, IFileSystem fileSystem)
        {
            this.salxPath = salxPath;
            this.fileSystem = fileSystem;
        }

        public async Task<IEnumerable<EcxInfo>> Read()
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context.
            return await CommonReader.Read(salxPath, fileSystem, ".ecs").ConfigureAwait(false); ;
        }
    }
}
