namespace Quanotra
{
	public static class DecimalExtensions
	{
		/// <summary>
		/// Rounds to two decimals and writes the value with exactly two (1 becomes 1.00).
		/// </summary>
		public static decimal Ensure2Decimals(this decimal value)
		{
			return decimal.Round (value, 2, System.MidpointRounding.AwayFromZero) + 0.00m;
		}
	}
}
