/*
 * Fills in a printable initialization letter for the user's A005 signature key. The title and a
 * .txt file name come from localized text keys. Bank, user and partner identifiers, the key
 * material and the requested letter type then go to the inherited Build step.
 */
namespace Quanotra.Ebics.Core.Letters
{
  using Quanotra.Ebics.Core.Interfaces;
  using System.Security.Cryptography.X509Certificates;

  /// <summary>
  /// A005 Letter to be printed by the user
  /// </summary>
  public class A005Letter : AbstractInitLetter
  {
    public A005Letter(IConfiguration configuration) : base(configuration)
    {
    }

    public void Create(IEbicsCoreSession session, LetterType letterType)
    {
      this.Title = GetString("INILetter.title");
      this.Name = GetString("INILetter.name") + ".txt";

      // With certificates, the DER-encoded certificate bytes are printed and also hashed.
      // Otherwise no certificate bytes are passed, and the hash is taken over the stored public
      // key instead.
      if (session.Bank.UseCertificate)
      {
        this.Build(session.Bank.HostId,
                    session.Bank.Name,
                    session.User.UserId,
                    session.User.Name,
                    session.Partner.PartnerId,
                    GetString("INILetter.version"),
                    GetString("INILetter.certificate"),
                    session.User.A005Certificate.Export(X509ContentType.Cert),
                    GetString("INILetter.digest"),
                    GetHash(session.User.A005Certificate.Export(X509ContentType.Cert)),
                    letterType);
      }
      else
      {
        this.Build(session.Bank.HostId,
                    session.Bank.Name,
                    session.User.UserId,
                    session.User.Name,
                    session.Partner.PartnerId,
                    GetString("INILetter.version"),
                    GetString("INILetter.certificate"),
                    null,
                    GetString("INILetter.digest"),
                    GetHash(session.User.A005PublicKey),
                    letterType);
      }
    }
  }
}
