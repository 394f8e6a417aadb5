/*
 * Two sex values, F and M; F is the default.
 */
namespace Quanotra.Brirelio.Engine.Data
{
    public enum Sex
	{
		F,
		M,

	}

}
