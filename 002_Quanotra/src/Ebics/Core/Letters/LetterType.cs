/*
 * Letter formats selectable through ILetterManager: Json or Text.
 */
namespace Quanotra.Ebics.Core.Letters
{
    public enum LetterType
    {
        Json,
        Text
    }
}
