namespace Quanotra.Ebics.Core.Letters
{
  using Newtonsoft.Json;
  using Quanotra.Ebics.Core.Certificates;
  using Quanotra.Ebics.Core.Helpers;
  using Quanotra.Ebics.Core.Interfaces;
  using System;
  using System.IO;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using System.Text;

  /// <summary>
  /// Initialisation letter of one user key, rendered as text or JSON with the labels of the
  /// configured language; the subscriber signs it and sends it to the bank.
  /// </summary>
  public abstract class AbstractInitLetter : IInitLetter
  {
    protected AbstractInitLetter(IConfiguration configuration)
    {
      this.Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    public string Title { get; protected set; }

    public string Name { get; protected set; }

    public void WriteTo(Stream output)
    {
      output.Write(this.content, 0, this.content.Length);
    }

    protected string GetString(string key)
    {
      return this.Configuration.Res.GetString(key);
    }

    /// <summary>
    /// SHA-256 of the certificate, as uppercase hex text.
    /// </summary>
    protected byte[] GetHash(byte[] certificate)
    {
      return Encoding.ASCII.GetBytes(Hex.EncodeHexString(SHA256.HashData(certificate), false));
    }

    /// <summary>
    /// Digest of the public key (exponent and modulus), as the bank computes it.
    /// </summary>
    protected byte[] GetHash(RSAParameters publicKey)
    {
      return KeyUtil.GetKeyDigest(publicKey, true);
    }

    /// <summary>
    /// Letter of one HIA key: its labels are read under the given resource prefix; with
    /// certificates it shows the certificate and its hash, otherwise the public key's hash.
    /// </summary>
    protected void Create(IEbicsCoreSession session, LetterType letterType, string prefix, X509Certificate2 certificate, RSAParameters publicKey)
    {
      this.Title = GetString(prefix + "title");
      this.Name = GetString(prefix + "name") + ".txt";
      byte[] der = session.Bank.UseCertificate ? certificate.Export(X509ContentType.Cert) : null;
      this.Build(session.Bank.HostId, session.Bank.Name, session.User.UserId, session.User.Name, session.Partner.PartnerId,
                 GetString(prefix + "version"), GetString(prefix + "certificate"), der,
                 GetString(prefix + "digest"), der != null ? GetHash(der) : GetHash(publicKey), letterType);
    }

    protected void Build(string hostId, string bankName, string userId, string userName, string partnerId, string version,
                         string certTitle, byte[] certificate, string hashTitle, byte[] hash, LetterType letterType)
    {
      var now = DateTime.Now;
      string date = now.ToString(GetString("Letter.dateFormat"), this.Configuration.Culture);
      string time = now.ToString(GetString("Letter.timeFormat"), this.Configuration.Culture);
      string hashText = Encoding.ASCII.GetString(hash);
      string certificateText = certificate == null ? null : Convert.ToBase64String(certificate, Base64FormattingOptions.InsertLineBreaks);

      if (letterType == LetterType.Json)
      {
        var letter = new
        {
          Title, Date = date, Time = time, HostId = hostId, Bank = bankName, UserId = userId, UserName = userName,
          PartnerId = partnerId, Version = version, Certificate = certificateText, Hash = hashText,
        };
        this.content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(letter, Formatting.Indented));
        return;
      }

      var text = new StringBuilder();
      text.AppendLine(this.Title).AppendLine();
      text.AppendLine(GetString("Letter.date") + " " + date);
      text.AppendLine(GetString("Letter.time") + " " + time);
      text.AppendLine(GetString("Letter.hostId") + " " + hostId);
      text.AppendLine(GetString("Letter.bank") + " " + bankName);
      text.AppendLine(GetString("Letter.userId") + " " + userId);
      text.AppendLine(GetString("Letter.username") + " " + userName);
      text.AppendLine(GetString("Letter.partnerId") + " " + partnerId);
      text.AppendLine(GetString("Letter.version") + " " + version).AppendLine();
      if (certificateText != null)
      {
        text.AppendLine(certTitle).AppendLine(certificateText).AppendLine();
      }
      text.AppendLine(hashTitle).AppendLine(hashText).AppendLine();
      text.AppendLine(GetString("Letter.date") + " ____________  " + GetString("Letter.signature") + " ____________");
      this.content = Encoding.UTF8.GetBytes(text.ToString());
    }

    private byte[] content = new byte[0];
  }
}
