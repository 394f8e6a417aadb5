namespace Quanotra.Banking.Business.Implementation.Notification
{
    /// <summary>
    /// Level passed with a logged exception; the logger takes it as the exception's depth, and
    /// an error on a whole file is logged at the top level.
    /// </summary>
    internal static class SeverityLevel
    {
        public const int Error = 0;
    }
}
