/*
 * Creates an initialization letter for each of the A005, E002 and X002 keys from a session, in the
 * Json or Text form that LetterType selects.
 */
using Quanotra.Ebics.Core.Letters;

namespace Quanotra.Ebics.Core.Interfaces
{
    /// <summary>
    /// Provides interface to letters manager.
    /// </summary>
    public interface ILetterManager
    {
        IInitLetter CreateA005Letter(IEbicsCoreSession session, LetterType letterType);
        IInitLetter CreateE002Letter(IEbicsCoreSession session, LetterType letterType);
        IInitLetter CreateX002Letter(IEbicsCoreSession session, LetterType letterType);
    }
}
