/*
 * Holds three structured letters, one each for A005, E002 and X002.
 */
namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsLetters
    {
        IEbicsStructuredLetter A005Letter { get; }

        IEbicsStructuredLetter E002Letter { get; }

        IEbicsStructuredLetter X002Letter { get; }
    }
}
