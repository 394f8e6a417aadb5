/*
 * Partner identity with a method that yields the next order identifier.
 */
namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IEbicsPartner
    {
        string NextOrderId();

        string PartnerId
        {
            get;
        }
    }
}
