/*
 * Creates EbicsLetterField pairs from a label and a value, with no validation of either string and
 * no converters for the base Factory.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsLetterFieldFactory :
    Factory<IEbicsLetterField, Implementation.Ebics.EbicsLetterField>,
    IEbicsLetterFieldFactory
  {
    public IEbicsLetterField Create(string label, string value)
    {
      return new Implementation.Ebics.EbicsLetterField(label, value);
    }
  }
}
