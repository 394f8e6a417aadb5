using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about the warning.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal class WarningEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WarningEvent"/> class.
        /// </summary>
        /// <param name="code">Warning code.</param>
        /// <param name="message">The warning message.</param>
        public WarningEvent(WarningCode code, string message) : base(EventType.Warning)
        {
            // The code is the stable identifier of the warning, while the message is free text.
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Gets the warning code identifing the warning.
        /// </summary>
        /// <value>The code.</value>
        public WarningCode Code { get; }

        /// <summary>
        /// Gets the warning message.
        /// </summary>
        /// <value>The warning message.</value>
        public string Message { get; }
    }
}
