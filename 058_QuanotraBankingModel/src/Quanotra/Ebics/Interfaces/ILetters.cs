/*
 * Byte contents of the A005, E002 and X002 letters from GenerateInitializationLetters.
 */
namespace Quanotra.Ebics.Interfaces
{
	public interface ILetters
	{
		byte[] A005Letter { get; }

		byte[] E002Letter { get; }

		byte[] X002Letter { get; }
	}
}
