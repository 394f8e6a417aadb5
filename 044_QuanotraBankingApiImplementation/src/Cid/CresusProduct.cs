// Stand-in for the installed-products registry written by the desktop products' Windows installer: read from the setting "InstalledProducts", empty by default.
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage;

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
        /// this platform: the setting "InstalledProducts" ("Kind=LicenseId;...") holds what it
        /// would; without it the list is empty and the subscription check reports a missing licence.
        /// </summary>
        public static IReadOnlyList<CresusProduct> GetInstalledProducts()
        {
            var registry = InterfaceProvider.Provide<IConfiguration>().GetString("InstalledProducts") ?? "";

            return registry
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split('='))
                .Select(pair => new CresusProduct(Enum.Parse<CresusProductKind>(pair[0].Trim()), pair[1].Trim()))
                .ToList();
        }
    }
}
