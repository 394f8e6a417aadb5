namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A contract defining how the software must authenticate and communicate on PostFinance
    /// or Mobiliar platforms.
    /// </summary>
    public interface IEFinanceContract : ITransmissionContract
    {

        /// <summary>
        /// Define the method used t login into the Post Finance E-Finance tool.
        /// </summary>
        EFinanceLoginMethod LoginMethod { get; }

        /// <summary>
        /// The customer number provided in the E-Finance system.
        /// </summary>
        /// <value>The customer number provided in the E-Finance system.</value>
        string EFinanceNumber { get; }

        /// <summary>
        /// Gets the user identification.
        /// </summary>
        /// <remarks>Provided in the Mobile.ID subscription.</remarks>
        /// <value>The user identification.</value>
        string UserId { get; }
    }
}
