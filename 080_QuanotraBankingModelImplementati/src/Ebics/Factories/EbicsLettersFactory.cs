/*
 * Creates EbicsLetters from three structured letters. The base Factory gets interface converters
 * for both IEbicsStructuredLetter and IEbicsLetterField, because a letters object holds structured
 * letters, which in turn hold letter fields: two levels of interface-typed members.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsLettersFactory :
    Factory<IEbicsLetters, Implementation.Ebics.EbicsLetters>,
    IEbicsLettersFactory
  {
    public EbicsLettersFactory()
      : base
      (
          new InterfaceConverter<IEbicsStructuredLetter, Implementation.Ebics.EbicsStructuredLetter>(),
          new InterfaceConverter<IEbicsLetterField, Implementation.Ebics.EbicsLetterField>()
      )
    { }

    public IEbicsLetters Create(IEbicsStructuredLetter a005Letter, IEbicsStructuredLetter e002Letter, IEbicsStructuredLetter x002Letter)
    {
      return new Implementation.Ebics.EbicsLetters(a005Letter, e002Letter, x002Letter);
    }
  }
}
