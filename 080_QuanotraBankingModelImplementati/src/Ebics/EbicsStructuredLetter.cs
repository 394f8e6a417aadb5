/*
 * Immutable record of one structured letter. It is made of a title; eight labelled fields for
 * date, time, host, bank, user id, user name, partner id and version; a titled hash; and a footer
 * date and signature.
 */
using Quanotra.Banking.Model.Ebics;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsStructuredLetter :
    IEbicsStructuredLetter
  {
    /// <summary>
    /// Arguments are stored in the order given, with no validation. Many neighbouring parameters
    /// share a type, so swapping two of them, such as hashTitle and hash or footerDate and
    /// footerSignature, still compiles.
    /// </summary>
    public EbicsStructuredLetter(
      string letterTitle,
      IEbicsLetterField letterDate,
      IEbicsLetterField letterTime,
      IEbicsLetterField letterHost,
      IEbicsLetterField letterBank,
      IEbicsLetterField letterUserId,
      IEbicsLetterField letterUserName,
      IEbicsLetterField letterPartnerId,
      IEbicsLetterField letterVersion,
      string hashTitle,
      string hash,
      string footerDate,
      string footerSignature)
    {
      this.LetterTitle = letterTitle;

      // These eight parts are letter fields, so each carries its own label next to its value; the
      // title, hash and footer are plain strings.
      this.LetterDate = letterDate;
      this.LetterTime = letterTime;
      this.LetterHost = letterHost;
      this.LetterBank = letterBank;
      this.LetterUserId = letterUserId;
      this.LetterUserName = letterUserName;
      this.LetterPartnerId = letterPartnerId;
      this.LetterVersion = letterVersion;

      this.HashTitle = hashTitle;
      this.Hash = hash;

      this.FooterDate = footerDate;
      this.FooterSignature = footerSignature;
    }

    public string LetterTitle { get; }

    public IEbicsLetterField LetterDate { get; }
    public IEbicsLetterField LetterTime { get; }
    public IEbicsLetterField LetterHost { get; }
    public IEbicsLetterField LetterBank { get; }
    public IEbicsLetterField LetterUserId { get; }
    public IEbicsLetterField LetterUserName { get; }
    public IEbicsLetterField LetterPartnerId { get; }
    public IEbicsLetterField LetterVersion { get; }

    public string HashTitle { get; }
    public string Hash { get; }

    public string FooterDate { get; }
    public string FooterSignature { get; }
  }
}
