namespace Obretec.Synchro.Model
{
    /// <summary>
    /// State of a synchronised or exchanged file.
    /// </summary>
    public enum FileStatus
    {
        None,
        Unknown,
        Completed,
        Deleted,
        Clone,
        Invoice,
        Comptabilise,
    }
}
