/*
 * Four operation kinds with implicit values, Migration 0 through Command 3.
 */
namespace Quanotra.Banking.Api.Responses.Enumerations
{
    public enum OperationTypes
    {
        Migration,
        Recovery,
        Backup,
        Command,
    }
}
