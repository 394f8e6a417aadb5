/*
 * Wraps an IBank and copies its Name when constructed. If the bank's name changes later, Name
 * keeps the old value.
 */
using System.Security.Cryptography.X509Certificates;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsBank :
    IEbicsBank
  {
    public EbicsBank(IBank bank)
    {
      this.Name = bank.Name;
      this.Bank = bank;
    }

    public string Name { get; }
    public IBank Bank { get; }
  }
}
