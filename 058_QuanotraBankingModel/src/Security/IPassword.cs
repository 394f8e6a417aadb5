/*
 * Read-only password contract pairing a hash string with its salt bytes.
 */
namespace Quanotra.Banking.Model.Security
{
    public interface IPassword
    {
        string Hash { get; }
        byte[] Salt { get; }
    }
}
