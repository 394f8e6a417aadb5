/*
 * Marker status classes; each converts implicitly to bool true, so any of them tests as true.
 */
namespace Quanotra.Brirelio.Model
{
	public class True : IStatus
	{
		public static implicit operator bool(True source)
		{
			return true;
		}
	}

	public class Ignored : True, IIgnored
	{
	}

	public class NotSupported : True, INotSupported
	{
	}

	public class Processing : True, IProcessing
	{
	}
}
