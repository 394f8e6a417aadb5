/*
 * User identity values: identification, partner ID, name and Dn.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IUser
    {
        string Identification { get; }

        string PartnerId { get; }

        string Name { get; }

        string Dn { get; }
    }
}
