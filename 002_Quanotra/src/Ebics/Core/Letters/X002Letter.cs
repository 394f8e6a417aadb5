namespace Quanotra.Ebics.Core.Letters
{
  using Quanotra.Ebics.Core.Interfaces;

  /// <summary>
  /// X002 Letter to be printed by the user
  /// </summary>
  public class X002Letter : AbstractInitLetter
  {
    public X002Letter(IConfiguration configuration) : base(configuration)
    {
    }

    /// <summary>
    /// The file is "X002Letter.txt" in English and "LettreX002.txt" in French.
    /// </summary>
    public void Create(IEbicsCoreSession session, LetterType letterType)
    {
      this.Create(session, letterType, "HIALetter.x002.", session.User.X002Certificate, session.User.X002PublicKey);
    }
  }
}
