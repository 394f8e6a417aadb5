/*
 * Holds a file's size, attribute string, creation and update times, set once in the constructor
 * and read through get-only properties.
 */
using System;

namespace Quanotra.Synchro.Utility.IO.Model.FileSystem
{
    public class FileMetaInfo
    {
        public FileMetaInfo(long size, string attributes, DateTime createDate, DateTime updateTime)
        {
            this.Size = size;
            this.Attributes = attributes;
            this.CreateDate = createDate;
            this.UpdateTime = updateTime;
        }

        public long Size { get; }
        public string Attributes { get; }
        public DateTime CreateDate { get; }
        public DateTime UpdateTime { get; }
    }
}
