/*
 * Forwards mandate requests to the IMandateStorage it is built with; whatever the storage returns,
 * including a null mandate, reaches the caller unchanged.
 */
using Obretec.Synchro.Model;
using Quanotra.Synchro.Mandatheque.Store.Storage;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Mandatheque
{
    /// <summary>
    /// Reads the mandates of a mandate storage.
    /// </summary>
    public class Mandatheque_API
    {
        private readonly IMandateStorage storage;

        public Mandatheque_API(IMandateStorage storage, IFileSystem fileSystem)
        {
            this.storage = storage;
        }

        public Task<IEnumerable<MandateInfo>> GetAllMandates() => this.storage.LoadAll();

        public Task<MandateInfo> GetMandate(string mandateId) => this.storage.Load(mandateId);
    }
}
