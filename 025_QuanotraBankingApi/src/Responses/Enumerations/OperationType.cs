/*
 * Operation kinds with implicit values, from Loading = 0 to Command = 8, so reordering the members
 * renumbers them.
 */
namespace Quanotra.Banking.Api.Responses.Enumerations
{
    public enum OperationType
    {
        Loading,
        Migration,
        Recovery,
        Backup,
        Repare,
        Save,
        Restore,
        Retry,
        Command,
    }
}
