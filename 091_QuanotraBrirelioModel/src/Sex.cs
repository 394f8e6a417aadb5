namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Members are declared in the order F, then M.
	/// </summary>
	public enum Sex
	{
		F,
		M
    }
}
