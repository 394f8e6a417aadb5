/*
 * Unarchives a file, and if the base Unarchive call throws for any reason, returns a one-element
 * list holding the original file instead, so callers always get a sequence.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Implementation.Format;
using BaseFileExtensions = Quanotra.Banking.Base.Extensions.FileExtensions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    public static class FileExtensions
    {
        public static IEnumerable<IFile> UnarchiveSafe(this IFile file)
        {
            try
            {
                return BaseFileExtensions.Unarchive(file);
            }
            catch (Exception)
            {
                return new List<IFile>
                {
                    file
                };
            }
        }
    }
}
