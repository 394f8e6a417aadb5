/*
 * Handles orders that go to the bank by hand: it checks that the bank's e-banking platform accepts
 * pain.001 files, writes the payment file to disk and then marks the order as manually
 * transmitted. TransmitManually gives SaveOrderOnDisk a context whose warnings are translated into
 * manual-transmission codes, and that handler clears a local flag when the save reports
 * FileUnsaved. SaveOrderOnDisk picks the target folder from the caller's folder, the account's
 * export path or a fallback folder that GetFallbackPath builds from the configuration file name
 * and the account title.
 */
using System.Collections.Generic;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class ManualTransmitter
    {
        public bool TransmitManually(ProcessingContext context, OrderTransmissionWrapper wrapper, string defaultFolderPath = null)
        {
            // Only FileUnsaved from the save step clears this flag; every other warning
            // still counts as a saved file.
            bool fileSaved = true; // If FileUnsaved appears the file should not be saved. Default true in any other cases

            // A bank with no EBankingPlatform skips this check and goes straight to saving; a
            // platform without the Pain001 flag stops here with a warning carrying order id and
            // account id, and nothing is saved.
            if (wrapper.Bank.EBankingPlatform != null && !wrapper.Bank.EBankingPlatform.UploadableFiles.HasFlag(UploadableFiles.Pain001))
            {
                context.DispatchWarning(WarningCode.OrderNotTransmittedPainNotSupported, wrapper.Order.Identification.ToString() + ";" + wrapper.Order.IbanAccountId.ToString());
                return false;
            }

            // Save warnings are relayed under manual-transmission codes with order
            // id and account id in front, joined by ";". Any other code passes through unchanged.
            SaveOrderOnDisk(context.WithDispatchWarning((code, message) => {
                switch (code)
                {
                    case WarningCode.FileSaved:
                        context.DispatchWarning(WarningCode.ManualTransmissionFileSaved, wrapper.Order.Identification.ToString() + ";" + wrapper.Order.IbanAccountId.ToString() + ";" + message);
                        break;

                    case WarningCode.FileSavedFallbackPath:
                        context.DispatchWarning(WarningCode.ManualTransmissionFileSavedFallbackPath, wrapper.Order.Identification.ToString() + ";" + wrapper.Order.IbanAccountId.ToString() + ";" + message);
                        break;

                    case WarningCode.FileUnsaved:
                        context.DispatchWarning(WarningCode.ManualTransmissionFileUnsaved, wrapper.Order.Identification.ToString() + ";" + wrapper.Order.IbanAccountId.ToString() + ";" + message);
                        fileSaved = false;
                        break;

                    default:
                        context.DispatchWarning(code, message);
                        break;
                }
            }), wrapper, defaultFolderPath);

            // The order is marked as manually transmitted only if the file was saved; a
            // FileUnsaved warning leaves it untouched and returns false.
            if (fileSaved)
            {
                wrapper.Order.UpdateAsTransmitted(context, Model.Payment.TransmissionStatus.ManuallyTransmitted);
                return true;
            }
            
            return false;
        
        
        }

        private void SaveOrderOnDisk(ProcessingContext context, OrderTransmissionWrapper wrapper, string defaultFolderPath)
        {
            var account = context.Provider.Get<IBankAccountEngine>().GetAccount(context.Config, wrapper.Order.IbanAccountId) as Model.Account.IIbanAccount;
            var file = wrapper.GetPaymentFileWithTitleAsFileName();
            var fallbackPath = GetFallbackPath(context, account);

            // With neither the caller's folder nor the account export path set (null, empty or
            // whitespace), a warning names the absolute fallback path and the file is saved there
            // directly. Otherwise the caller's folder, after EnsureNull, takes priority over the
            // account export path, and the fallback path is passed as a second location.
            if (string.IsNullOrWhiteSpace(defaultFolderPath) && string.IsNullOrWhiteSpace(account.GenerationOptions?.ExportPath))
            {
                context.DispatchWarning(WarningCode.ManualTransmissionDefaultExportPath, wrapper.Order.Identification.ToString() + ";" + account.Identification.ToString() + ";" + FilesHelper.Instance.GetAbsoluteDefaultPath(context.Config, fallbackPath));
                FilesHelper.Instance.SaveFilesOnDisk(context, new List<Base.Utils.IFile>() { file }, fallbackPath);
            }
            else
            {
                FilesHelper.Instance.SaveFilesOnDisk(context, new List<Base.Utils.IFile>() { file }, NullableExtensions.EnsureNull(defaultFolderPath) ?? account.GenerationOptions?.ExportPath, fallbackPath);
            }
        }

        private string GetFallbackPath(ProcessingContext context, IIbanAccount account)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            // Example: with Config.FilePath "books.cfg" the folder is "books-ISO-pain", and for
            // account title "Savings" the result is that folder combined with "Savings". With no
            // FilePath the folder is just "-ISO-pain".
            var directoryPath = $"{(!string.IsNullOrWhiteSpace(context.Config.FilePath) ? fileSystem.GetFileNameWithoutExtension(context.Config.FilePath) : "")}-ISO-pain";

            return fileSystem.CombinePath(directoryPath, account.Title);
        }

        /// <summary>
        /// Created lazily on first read; the private constructor leaves this property as the only
        /// source of an instance.
        /// </summary>
        public static ManualTransmitter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ManualTransmitter();
                }

                return instance;
            }
        }

        private static ManualTransmitter instance;

        private ManualTransmitter() { }
    }
}
