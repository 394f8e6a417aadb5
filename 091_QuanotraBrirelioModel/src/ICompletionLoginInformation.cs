/*
 * Exposes completion access information alongside a set of credentials.
 */
namespace Quanotra.Brirelio.Model
{
	public interface ICompletionLoginInformation
	{
		AccessInformation Completion
		{
			get;
		}

		Credentials Credentials
		{
			get;
		}
	}
}
