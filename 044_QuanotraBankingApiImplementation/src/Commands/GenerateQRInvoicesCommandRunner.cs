/*
 * Renders QR invoice images as PNG files in the destination folder, one per JSON or raw invoice
 * string supplied by the command. Each invoice string is paired with the generator method for its
 * format, and the list is then processed in chunks, with progress reported to Completion. A file's
 * name is the hash encoder's EncodeWithSha256 of the invoice text plus every rendering parameter.
 * When a file with that name already exists, the invoice is not rendered again: it produces a
 * FileAlreadyProcessed warning instead, and only newly rendered files are saved.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.QRBill;
using Quanotra.Banking.Storage.File;
using SwissQRInvoice.Generation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class GenerateQRInvoicesCommandRunner : CommandRunner<GenerateQRInvoicesCommand>
    {
        public override void Run()
            => this.GenerateInvoices(this.NewProcessingContext());

        private void GenerateInvoices(ProcessingContext context)
        {
            var crypto = InterfaceProvider.Provide<IHashEncoder>();
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var mode = (QRBillRenderingMode)(this.Command.RenderingMode ?? default);
            // The command's locale is used when set; otherwise the configured locale in lower
            // case; "fr-ch" when neither is present.
            var locale = this.Command.Locale.EnsureNull() ?? context.Config?.Locale?.ToLowerInvariant() ?? "fr-ch";
            int? dpi = null;
            var version = InterfaceProvider.Provide<IQRBillGenerator>().GetRenderingVersion();
            var invoices = this.GetAllInvoices();

            if (!String.IsNullOrWhiteSpace(this.Command.Dpi))
            {
                // Dpi arrives as text. Int32.Parse with the invariant culture throws on
                // non-numeric input, while a blank value leaves dpi null.
                dpi = Int32.Parse(this.Command.Dpi, CultureInfo.InvariantCulture);
            }

            void processChunk(IEnumerable<(string invoice, Func<IUserConfig, string, string, QRBillRenderingMode, int?, byte[]> generate)> chunk)
            {
                var files = chunk.Select(x => this.GenerateQrInvoice(context, x, locale, mode, version, dpi)).ToList();
                // A null Content marks an invoice whose file already exists, so it is reported
                // rather than saved.
                var existing = files.Where(file => file.Content == null).ToList();
                var toSave = files.Where(file => file.Content != null).ToList();
                foreach (var file in existing)
                {
                    context.DispatchWarning(Api.Responses.Enumerations.WarningCode.FileAlreadyProcessed, fileSystem.CombinePath(this.Command.DestinationFolder, file.FileName));
                }
                FilesHelper.Instance.SaveFilesOnDisk(context, toSave, this.Command.DestinationFolder, "QRInvoices");
            }

            invoices.ChunkifyAndDispatchProgression(
                this.Completion,
                processChunk,
                this.Token,
                1);
        }

        private IEnumerable<(string invoice, Func<IUserConfig, string, string, QRBillRenderingMode, int?, byte[]> generate)> GetAllInvoices()
        {
            var qrQbillGenerator = InterfaceProvider.Provide<IQRBillGenerator>();
            var result = new List<(string invoice, Func<IUserConfig, string, string, QRBillRenderingMode, int?, byte[]> generate)>();

            // JSON invoices are queued before raw ones, so chunks and progress follow that order.
            foreach (var invoice in this.Command.JsonInvoices.Ensure())
            {
                result.Add((invoice, qrQbillGenerator.GenerateFromJson));
            }
            foreach (var invoice in this.Command.RawInvoices.Ensure())
            {
                result.Add((invoice, qrQbillGenerator.GenerateFromRaw));
            }

            return result;
        }

        private IFile GenerateQrInvoice(ProcessingContext context, (string invoice, Func<IUserConfig, string, string, QRBillRenderingMode, int?, byte[]> generate) invoice, string locale, QRBillRenderingMode mode, string renderingVersion, int? dpi)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var factory = InterfaceProvider.Provide<IFileFactory>();
            var crypto = InterfaceProvider.Provide<IHashEncoder>();

            // Every rendering option is part of the hashed text. For example, the same invoice
            // rendered with locale fr-ch and then with de-ch gets two different names, while
            // repeating an identical request yields the same name. A null dpi contributes an empty
            // segment.
            string fileName = crypto.EncodeWithSha256($"{invoice.invoice} {locale} {mode} {dpi?.ToString(CultureInfo.InvariantCulture)} {renderingVersion}") + ".png";
            var path = fileSystem.CombinePath(this.Command.DestinationFolder, fileName);

            if (fileSystem.FileExists(context.Config, path))
            {
                return factory.Create(fileName, null);
            }

            // The generator runs only here, after the existence check, and receives the
            // configuration, the invoice text and the rendering options.
            return factory.Create(fileName, invoice.generate(context.Config, invoice.invoice, locale, mode, dpi));
        }
    }
}
