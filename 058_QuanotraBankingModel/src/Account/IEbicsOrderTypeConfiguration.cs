namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The service supports an official EBICS order type.
    /// </summary>
    public interface IEbicsOrderTypeConfiguration
    {
        /// <summary>
        /// Gets the enumaration value.
        /// </summary>
        EbicsOrderType OrderType { get; }

        /// <summary>
        /// Gets the official EBICS order code.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Gets the official EBICS message type.
        /// </summary>
        string MessageType { get; }

        /// <summary>
        /// Gets the bank's support for the associated EBICS order type.
        /// </summary>
        EbicsOrderTypeBankSupport Support { get; }
    }
}
