/*
 * Selects the JSON or text format passed to GenerateInitializationLetters.
 */
namespace Quanotra.Ebics.Core.Letters
{
	public enum LetterType
	{
		Json,
		Text
	}
}
