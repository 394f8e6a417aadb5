namespace Quanotra.Tools.EbicsNetClient
{
    /// <summary>
    /// Order attributes
    /// </summary>
    public enum OrderAttributes
    {
        /// <summary>
        /// Each numeric value is fixed explicitly so that reordering the members does not change
        /// the stored numbers.
        /// </summary>
        DZHNN = 0,      // Composite file without administrative data (a) with notification of recovery authorisation
        OZHNN = 1,      // Composite data stream without administrative data (a) and with notification of recovery authorisation
        UZHNN = 2,      // Composite data without administrative data and with notification of recovery authorisations (h)
    }
}
