/*
 * Immutable pair of label text and value text, the kind of entry EbicsStructuredLetter holds eight
 * of.
 */
using Quanotra.Banking.Model.Ebics;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsLetterField :
    IEbicsLetterField
  {
    public EbicsLetterField(string label, string value)
    {
      this.Label = label;
      this.Value = value;
    }

    public string Label { get; }
    public string Value { get; }
  }
}
