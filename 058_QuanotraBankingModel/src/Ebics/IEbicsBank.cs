/*
 * Pairs a name string with the EBICS library bank object.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsBank
    {
        string Name { get; }

        IBank Bank { get; }
    }
}
