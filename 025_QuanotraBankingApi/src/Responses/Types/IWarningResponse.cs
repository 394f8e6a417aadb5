using Quanotra.Banking.Api.Responses.Enumerations;

namespace Quanotra.Banking.Api.Responses.Types
{
    /// <summary>
    /// The <see cref="IWarningResponse"/> interface represents a specialized response
    /// to provide additional details about a warning that just occurred.
    /// </summary>
    public interface IWarningResponse : IResponse
    {
        /// <summary>
        /// Gets the warning code.
        /// </summary>
        /// <value>
        /// The warning code.
        /// </value>
        WarningCode Code { get; }

        /// <summary>
        /// Gets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
        /// </value>
        string Message { get; }
    }
}
