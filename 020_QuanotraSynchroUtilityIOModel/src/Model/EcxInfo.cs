using Obretec.Synchro.Model;

namespace Quanotra.Synchro.Model
{
    /// <summary>
    /// Type of an entry of an exchange file: Salx entries are listed in .ecs/.ecf files, the
    /// others in the .ecc file of an accounting (#ECS Facx, #ECF Lfax, #ECB Bvrx, #ECX Saxx).
    /// </summary>
    public enum EcxType
    {
        ECX,
        Salx,
        Facx,
        Lfax,
        Bvrx,
        Saxx,
    }

    /// <summary>
    /// One entry of an exchange file (.ecc, .ecs, .ecf) or the header of a long exchange file.
    /// </summary>
    public class EcxInfo
    {
        public EcxInfo(EcxType ecxType, string path, string longFile, DateRange range, string fileLine, long code, int index, FileStatus status, int lockValue, string backup, long unique)
        {
            this.EcxType = ecxType;
            this.Path = path;
            this.LongFile = longFile;
            this.Range = range;
            this.FileLine = fileLine;
            this.Code = code;
            this.Index = index;
            this.Status = status;
            this.LockValue = lockValue;
            this.Backup = backup;
            this.Unique = unique;
        }

        public EcxType EcxType { get; }

        public string Path { get; }

        public string LongFile { get; }

        public DateRange Range { get; }

        public string FileLine { get; }

        public long Code { get; }

        public int Index { get; }

        public FileStatus Status { get; }

        public int LockValue { get; }

        public string Backup { get; }

        public long Unique { get; }

        public EcxInfo UpdatePath(string path) => new EcxInfo(this.EcxType, path, this.LongFile, this.Range, this.FileLine, this.Code, this.Index, this.Status, this.LockValue, this.Backup, this.Unique);

        public EcxInfo UpdateStatus(FileStatus status) => new EcxInfo(this.EcxType, this.Path, this.LongFile, this.Range, this.FileLine, this.Code, this.Index, status, this.LockValue, this.Backup, this.Unique);
    }
}
