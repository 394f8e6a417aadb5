/*
 * Five warning codes numbered implicitly from InvalidFileFormat 0 to IncorrectPassword 4.
 */
namespace Quanotra.Banking.Api.Responses.Enumerations
{
    public enum WarningCodes
    {
        InvalidFileFormat,
        UserConnectionTimeout,
        OrderNotTransmitted,
        SessionExpired,
        IncorrectPassword,
    }
}
