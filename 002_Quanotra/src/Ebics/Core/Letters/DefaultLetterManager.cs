/*
 * Each method makes a new letter for one key type and has it fill its content from the session's
 * bank, partner and user. The returned letter is already rendered, so WriteTo can be called right
 * away.
 */
namespace Quanotra.Ebics.Core.Letters
{
  using Quanotra.Ebics.Core.Interfaces;

  /// <summary>
  /// Builds the three initialisation letters of a session's user.
  /// </summary>
  public sealed class DefaultLetterManager : ILetterManager
  {
    public IInitLetter CreateA005Letter(IEbicsCoreSession session, LetterType letterType)
    {
      // Nothing is cached, so each call reads the current keys and stamps the current date and
      // time.
      var letter = new A005Letter(session.Configuration);
      letter.Create(session, letterType);
      return letter;
    }

    public IInitLetter CreateE002Letter(IEbicsCoreSession session, LetterType letterType)
    {
      var letter = new E002Letter(session.Configuration);
      letter.Create(session, letterType);
      return letter;
    }

    public IInitLetter CreateX002Letter(IEbicsCoreSession session, LetterType letterType)
    {
      var letter = new X002Letter(session.Configuration);
      letter.Create(session, letterType);
      return letter;
    }
  }
}
