/*
 * Holds one change of entries: when it happened, its serie, its line count and its version;
 * FileInfo keeps lists of these for added and removed entries.
 */
using System;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// One change of entries in an accounting file.
    /// </summary>
    public class EccInfo
    {
        public EccInfo(DateTime dateTime, int serie, int lineCount, int version)
        {
            this.DateTime = dateTime;
            this.Serie = serie;
            this.LineCount = lineCount;
            this.Version = version;
        }

        public DateTime DateTime { get; }

        public int Serie { get; }

        public int LineCount { get; }

        public int Version { get; }
    }
}
