/*
 * Declares one operation that takes a user configuration and any number of files.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Engine.Raw
{
    public interface IImportedFileEngine
    {
        /// <summary>
        /// Because of params, callers may pass files singly, as an array, or none at all.
        /// </summary>
        void AddFiles(IUserConfig config, params IFile[] files);
    }
}
