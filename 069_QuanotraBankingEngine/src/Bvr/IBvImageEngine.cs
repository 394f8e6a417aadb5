/*
 * Declares storage of image files addressed by file name. AddImages accepts any number of IFile
 * values through params, while reads and deletes each take one name.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.LocalStorage;

namespace Quanotra.Banking.Engine.Bvr
{
    public interface IBvImageEngine
    {
        void AddImages(IUserConfig config, params IFile[] files);
        void DeleteImage(IUserConfig config, string fileName);

        IFile GetImage(IUserConfig config, string fileName);
        bool ImageExists(IUserConfig config, string fileName);
    }
}
