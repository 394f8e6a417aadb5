/*
 * Describes one accounting document attached to a mandate, as an immutable value. FileExt maps the
 * processor type to the document's extension and FullName appends it to FileName. With builds a
 * copy with new files, password, exe path, folder path, id and range, keeping the type, name, path
 * id, attach state and archived flag; UpdateFiles is With changing only the files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// An accounting document attached to a mandate: its folder, name without extension, kind,
    /// range and the files synchronised with it.
    /// </summary>
    public class FolderInfo
    {
        public FolderInfo(ProcessorType processorType, string path, IReadOnlyList<FileInfo> files, string fileName, string id, string pathId, DateRange dateRange, AttachState attachState, bool archived, string password = null, string exePath = null)
        {
            this.ProcessorType = processorType;
            this.Path = path;
            // A null list becomes empty and the list is copied, so Files is never null.
            this.Files = (files ?? Enumerable.Empty<FileInfo>()).ToList();
            this.FileName = fileName;
            this.Id = id;
            this.PathId = pathId;
            this.DateRange = dateRange;
            this.AttachState = attachState;
            this.Archived = archived;
            this.Password = password;
            this.ExePath = exePath;
        }

        public ProcessorType ProcessorType { get; }

        public string Path { get; }

        public IReadOnlyList<FileInfo> Files { get; }

        public string FileName { get; }

        public string Id { get; }

        public string PathId { get; }

        public DateRange DateRange { get; }

        public AttachState AttachState { get; }

        public bool Archived { get; }

        public string Password { get; }

        public string ExePath { get; }

        /// <summary>
        /// A FileName of "Books" in a Compta folder gives "Books.cre"; types without an extension
        /// make this throw too.
        /// </summary>
        public string FullName => this.FileName + this.FileExt;

        public string FileExt
        {
            get
            {
                switch (this.ProcessorType)
                {
                    case ProcessorType.Compta: return ".cre";
                    case ProcessorType.Nmc: return ".nmc";
                    case ProcessorType.SalaireXml: return ".salx";
                    case ProcessorType.CreditXml: return ".fac";
                    case ProcessorType.BvrXml: return ".crb";
                    case ProcessorType.ListeFactureXml: return ".crx";
                    // Gaia, Abacus, AbacusWithOptionPaie, Obsolete and Permanent have no document
                    // extension and land here.
                    default: throw new ArgumentException("Unsupported ProcessorType." + this.ProcessorType);
                }
            }
        }

        public FolderInfo With(IEnumerable<FileInfo> files, string password, string exePath, string path, string id, DateRange dateRange)
        {
            // password and exePath replace the current ones even when null; UpdateFiles passes the
            // current values to keep them.
            return new FolderInfo(this.ProcessorType, path, files?.ToList(), this.FileName, id, this.PathId, dateRange, this.AttachState, this.Archived, password, exePath);
        }

        public FolderInfo UpdateFiles(IEnumerable<FileInfo> files)
        {
            return this.With(files, this.Password, this.ExePath, this.Path, this.Id, this.DateRange);
        }
    }
}
