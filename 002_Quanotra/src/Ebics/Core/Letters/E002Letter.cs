namespace Quanotra.Ebics.Core.Letters
{
  using Quanotra.Ebics.Core.Interfaces;

  /// <summary>
  /// E002 Letter to be printed by the user
  /// </summary>
  public class E002Letter : AbstractInitLetter
  {
    public E002Letter(IConfiguration configuration) : base(configuration)
    {
    }

    /// <summary>
    /// The file is "E002Letter.txt" in English and "LettreE002.txt" in French.
    /// </summary>
    public void Create(IEbicsCoreSession session, LetterType letterType)
    {
      this.Create(session, letterType, "HIALetter.e002.", session.User.E002Certificate, session.User.E002PublicKey);
    }
  }
}
