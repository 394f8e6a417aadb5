using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about the percentage of completion of a process.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class CompletionPercentageEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompletionPercentageEvent"/> class.
        /// </summary>
        /// <param name="percentage">The percentage of completion.</param>
        /// <param name="operationType">The type of the operation.</param>
        public CompletionPercentageEvent(double percentage, OperationType operationType = OperationType.Command) : base(EventType.CompletionPercentage)
        {
            // The value is stored as given, with no range check.
            Percentage = percentage;
            // By default the percentage applies to all operations.
            OperationType = operationType;
        }

        /// <summary>
        /// Gets the percentage.
        /// </summary>
        /// <value>The percentage.</value>
        public double Percentage { get; }

        public OperationType OperationType { get; }
    }
}
