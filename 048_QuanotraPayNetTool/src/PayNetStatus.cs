/*
 * A result status with two values: Ok for success and Error otherwise.
 */
namespace Quanotra.PayNetTool
{
    public enum PayNetStatus
    {
        Ok,
        Error,
    }
}
