/*
 * Declares the sorting of input files for BVR processing into supported files and unsupported ones
 * with errors.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Bvr
{
    public interface IBvrClassifier
    {
        IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files);
    }
}
