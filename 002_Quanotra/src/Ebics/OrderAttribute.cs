namespace Quanotra.Ebics
{
    /// <summary>Conveys the type of underlying order with regard to number and flow.</summary>
    public enum OrderAttribute
    {
        /// <summary>DZHNN</summary>
        DZHNN,

        /// <summary>OZHNN</summary>
        OZHNN,

        /// <summary>UZHNN</summary>
        UZHNN,

        /// <summary>DZNNN</summary>
        DZNNN
    }
}
