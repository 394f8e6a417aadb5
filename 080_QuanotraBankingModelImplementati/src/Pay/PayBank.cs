/*
 * Read-only bank record that IbanResponse carries as main bank and as branch; it holds codes,
 * names and an IPayAddress, each stored exactly as the constructor receives it.
 */
using Quanotra.Banking.Model.Pay;

namespace Quanotra.Banking.Model.Implementation.Pay
{
    internal class PayBank : IPayBank
    {
        public PayBank(string bic, string iid, string pc, string name, string shortName, IPayAddress address)
        {
            this.Bic = bic;
            this.Iid = iid;
            this.PC = pc;
            this.Name = name;
            this.ShortName = shortName;
            this.Address = address;
        }

        public string Bic { get; }
        public string Iid { get; }
        public string PC { get; }
        public string Name { get; }
        public string ShortName { get; }
        public IPayAddress Address { get; }
    }
}
