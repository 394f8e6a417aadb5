/*
 * Declares BVR reading from a file classification: parsing notifications, which takes a flag about
 * Camt053 input, extracting image files, and producing one notification's V11 line. The first two
 * can report progress through an optional callback.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Bvr;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Bvr
{
    public interface IBvrParser
    {
        IParsingResult<IBvrNotification> Parse(IUserConfig config, IFileClassification files, bool ignoreCamt53, Action<double> onProgression = null);

        IEnumerable<IFile> ExtractImages(IUserConfig config, IFileClassification files, Action<double> onProgression = null);

        IBvrNotification GenerateV11Line(IUserConfig config, IBvrNotification bvr);
    }
}
