// Stand-in for the installed-products registry written by the desktop products' Windows installer: none is installed here, so no licence is ever found.
using System.Collections.Generic;

namespace Quanotra.Cid
{
    /// <summary>
    /// A desktop product installed on this machine, with the licence it was registered with.
    /// </summary>
    public sealed class CresusProduct
    {
        public CresusProduct(CresusProductKind kind, string licenseId)
        {
            this.Kind = kind;
            this.LicenseId = licenseId;
        }

        public CresusProductKind Kind { get; }

        public string LicenseId { get; }

        /// <summary>
        /// The products registered by their installer. The installer's registry does not exist on
        /// this platform, so the list is empty and the subscription check reports a missing licence.
        /// </summary>
        public static IReadOnlyList<CresusProduct> GetInstalledProducts()
        {
            return new CresusProduct[0];
        }
    }
}
