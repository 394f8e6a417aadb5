namespace Quanotra.Brirelio.Engine.Data
{
    /// <summary>
    /// Identifier of the end target, where the data will be sent. Depending
    /// on the end receiver type one should provide additional parameters like
    /// an insurance number for an insurance end receiver.
    /// </summary>
    public enum EndReceiverType
	{
		/// <summary>
		/// Insurance receivers need extra parameters such as an insurance number.
		/// </summary>
		Insurance,
		#region obsolete types
		Statistic,
		Tax,
		TaxAtSource,
		#endregion
		#region new type names prepared for future versions
		/// <summary>
		/// Aliases share the value of the obsolete names, so both compare equal.
		/// </summary>
		SwissFederalStatisticalOffice = Statistic,
		CantonalTaxAdministration = Tax,
		/// <summary>
		/// Set explicitly to 4 to follow the three older values.
		/// </summary>
		GroupedTaxAtSource = 4
		#endregion
	}
}
