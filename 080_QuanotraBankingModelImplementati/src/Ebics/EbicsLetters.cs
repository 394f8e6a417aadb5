/*
 * Groups three structured letters, one each for A005, E002 and X002, as built by
 * EbicsLettersFactory.Create. The constructor checks nothing, so any of the three may be null.
 */
using Quanotra.Banking.Model.Ebics;

using System.Security.Cryptography.X509Certificates;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsLetters :
    IEbicsLetters
  {
    public EbicsLetters(
      IEbicsStructuredLetter a005Letter,
      IEbicsStructuredLetter e002Letter,
      IEbicsStructuredLetter x002Letter)
    {
      this.A005Letter = a005Letter;
      this.E002Letter = e002Letter;
      this.X002Letter = x002Letter;
    }

    public IEbicsStructuredLetter A005Letter { get; }
    public IEbicsStructuredLetter E002Letter { get; }
    public IEbicsStructuredLetter X002Letter { get; }
  }
}
