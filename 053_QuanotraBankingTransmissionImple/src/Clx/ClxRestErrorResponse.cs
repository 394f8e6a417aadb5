namespace Quanotra.Banking.Transmission.Implementation.Clx;

/// <summary>
/// Error body returned by the bank API; status is nullable since the body may omit it.
/// </summary>
internal class ClxRestErrorResponse(string code, string developerMessage, string message, int? status)
{
    /// <summary>
    /// Error code specified in the API documentation
    /// </summary>
    public string code { get; } = code;

    /// <summary>
    /// Explains the error from the developer perspective (on console or in the log file).
    /// </summary>
    public string developerMessage { get; } = developerMessage;

    /// <summary>
    /// Gives detailed information to the end user about what happened and where is the problem.
    /// </summary>
    public string message { get; } = message;

    /// <summary>
    /// Status code specified from the HTTP protocol
    /// </summary>
    public int? status { get; } = status;
}
