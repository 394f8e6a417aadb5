/*
 * A single label and value text pair inside a letter.
 */
namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsLetterField
    {
        string Label { get; }

        string Value { get; }
    }
}
