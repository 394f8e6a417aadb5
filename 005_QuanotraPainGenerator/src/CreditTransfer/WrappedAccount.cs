/*
 * Base for accounts that delegate to an inner account and write exactly the inner account's XML.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Quanotra.Common.Support.Extensions;

    /// <summary>
    /// Account that stands for another one and writes it unchanged.
    /// </summary>
    public abstract class WrappedAccount : Account
    {
        protected WrappedAccount(Account account)
        {
            // Called as an extension method, so a null account reaches ThrowIfNull and throws
            // ArgumentNullException rather than NullReferenceException.
            account.ThrowIfNull(nameof(account));
            this.account = account;
        }

        public Account Account
        {
            get
            {
                return this.account;
            }
        }

        public override XElement GetXElement()
        {
            return this.Account.GetXElement();
        }

        private readonly Account account;
    }
}
