/*
 * Build takes certificate and hash data with their titles; GetLetter returns the letter bytes.
 */
namespace Quanotra.Ebics.Core.Interfaces
{
    public interface ILetterGenerator
    {
        void            Build(string certTitle, byte[] certificate, string hashTitle, byte[] hash);
        byte[]          GetLetter();
    }
}
