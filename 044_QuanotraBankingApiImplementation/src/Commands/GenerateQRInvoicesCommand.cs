/*
 * Bundles the inputs for the GenerateQRInvoices command type: a destination folder, invoices given
 * as JSON strings and as raw strings, a locale, an optional QRBillRenderingMode and a DPI string.
 * It reports itself as stateless, and Check requires a non-blank destination folder.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using SwissQRInvoice.Generation;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class GenerateQRInvoicesCommand : Command
    {
        public GenerateQRInvoicesCommand(Guid identification, IUserConfig userConfig, IContext context, string destinationFolder, IEnumerable<string> jsonInvoices, IEnumerable<string> rawInvoices, string locale, QRBillRenderingMode? renderingMode, string dpi)
            : base(identification, userConfig, context, CommandType.GenerateQRInvoices)
        {
            this.DestinationFolder = destinationFolder;
            this.JsonInvoices = jsonInvoices;
            this.RawInvoices = rawInvoices;
            this.Locale = locale;
            this.RenderingMode = renderingMode;
            this.Dpi = dpi;
        }

        public string DestinationFolder { get; }
        public IEnumerable<string> JsonInvoices { get; }
        public IEnumerable<string> RawInvoices { get; }
        public string Locale { get; }
        public QRBillRenderingMode? RenderingMode { get; }
        /// <summary>
        /// Dpi is kept as a string, with no parsing or range check here.
        /// </summary>
        public string Dpi { get; }

        /// <summary>
        /// Overrides the base answer with true for this command type.
        /// </summary>
        public override bool IsStateless()
        {
            return true;
        }

        /// <summary>
        /// Only DestinationFolder is validated, with the same null, empty or whitespace rule.
        /// Either invoice sequence may be null, and Locale, RenderingMode and Dpi may be unset.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (string.IsNullOrWhiteSpace(this.DestinationFolder))
            {
                throw new ArgumentNullException(nameof(this.DestinationFolder));
            }
        }
    }
}
