/*
 * Key store content exposed as a get-only byte array.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IKeyStore
    {
        byte[] Store
        {
            get;
        }
    }
}
