namespace Quanotra.Ebics
{
    /// <summary>
    /// Allow to enabled / disabled compression in requests. 
    /// </summary>
    public enum EbicsCompression
    {
        /// <summary>
        /// Off is the default value of the enum.
        /// </summary>
        Off,
        On
    }

    /// <summary>
    /// Allow to trace http requests / response from the bank . 
    /// </summary>
    public enum EbicsTracing
    {
        Off,
        On
    }
}
