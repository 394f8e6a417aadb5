/*
 * Creates EbicsStructuredLetter records. The base Factory is given one InterfaceConverter, for
 * IEbicsLetterField, which is the type of the letter's eight labelled members.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsStructuredLetterFactory :
    Factory<IEbicsStructuredLetter, Implementation.Ebics.EbicsStructuredLetter>,
    IEbicsStructuredLetterFactory
  {
    public EbicsStructuredLetterFactory()
      : base
      (
          new InterfaceConverter<IEbicsLetterField, Implementation.Ebics.EbicsLetterField>()
      )
    { }

    /// <summary>
    /// Forwards all thirteen arguments to the constructor by position, in the same order. Any
    /// change here must match the constructor's parameter list exactly, because most neighbouring
    /// parameters share a type and the compiler will not catch a swap.
    /// </summary>
    public IEbicsStructuredLetter Create(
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
      return new Implementation.Ebics.EbicsStructuredLetter(
        letterTitle,
        letterDate,
        letterTime,
        letterHost,
        letterBank,
        letterUserId,
        letterUserName,
        letterPartnerId,
        letterVersion,
        hashTitle,
        hash,
        footerDate,
        footerSignature);
    }
  }
}
