/*
 * Describes a structured letter: a title, eight labelled header fields, then a hash section and a
 * footer.
 */
namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsStructuredLetter
    {
        string LetterTitle { get; }

        /// <summary>
        /// Each header entry is an IEbicsLetterField, so it carries its own label as well as its
        /// value.
        /// </summary>
        IEbicsLetterField LetterDate { get; }

        IEbicsLetterField LetterTime { get; }

        IEbicsLetterField LetterHost { get; }

        IEbicsLetterField LetterBank { get; }

        IEbicsLetterField LetterUserId { get; }

        IEbicsLetterField LetterUserName { get; }

        IEbicsLetterField LetterPartnerId { get; }

        IEbicsLetterField LetterVersion { get; }

        string HashTitle { get; }

        string Hash { get; }

        string FooterDate { get; }

        string FooterSignature { get; }
    }
}
