namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The bank signing service configuration of an EBICS server.
    /// </summary>
    public interface IEbicsBankSigningService
    {
        /// <summary>
        /// Gets the service name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the EBICS order attribute used with the service.
        /// </summary>
        Quanotra.Ebics.OrderAttribute OrderAttribute { get; }
    }
}
