/*
 * Reads optional payment-file settings from a legacy settings file and from the current user's
 * Windows registry, and turns them into typed values for order generation. GetPainConfigSetting
 * loads the settings file once into a static cache and extracts single values by key.
 * GetCustomPainSettings layers registry values over file values and parses them into batch
 * booking, advice mode and charge bearer. UseEuroSpecifications decides for or against EPC from
 * the same file or from the debtor's bank code. Settings are read only on Windows, and failures
 * are logged and answered with null or false rather than thrown.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Microsoft.Win32;
using static Quanotra.Banking.Business.Payment.ChargeBearers;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal static class PainConverterExtensions
    {
        /// <summary>
        /// Cached text of the settings file, shared by all calls and all user configs. Null means
        /// not yet loaded, and an empty string means the file is missing or unreadable. Once set,
        /// it is never reloaded, so a file created later is ignored for the rest of the process.
        /// </summary>
        private static string PainSettingsContent;

        /// <summary>
        /// Returns true when the settings file (Windows only) has EuroSpecifications set to "true"
        /// in any letter case, or when the debtor's bank code matches the literal below. Any
        /// exception is logged and gives false.
        /// </summary>
        public static bool UseEuroSpecifications(this IParty debtor, IUserConfig config)
        {
            try
            {
                if (InterfaceProvider.Provide<IPlatform>().IsRunningOnWindows())
                {
                    var hasEuroSpecifications = GetPainConfigSetting(config, "EuroSpecifications");
                    if (!string.IsNullOrWhiteSpace(hasEuroSpecifications)
                        && hasEuroSpecifications.ToLowerInvariant() == "true")
                    {
                        return true;
                    }
                }

                // Null-safe chain: a missing debtor, institution or bank code simply fails the
                // comparison. This is an exact string match, so the leading zero must be present.
                if (debtor?.FinancialInstitution?.BankCode == "08387")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Error trying to retrieve custom euro specifications from PainConverter config");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
            }

            return false;
        }

        /// <summary>
        /// Returns (batch booking, advice mode, charge bearer), chosen by isSalary through the Sal
        /// or Fac key prefixes and the registry path. Each element can be null when it is unset or
        /// cannot be parsed. Off Windows, or after an exception, all three are null.
        /// </summary>
        public static Tuple<bool?, AdviceMode?, string> GetCustomPainSettings(IUserConfig config, bool isSalary)
        {
            try
            {
                if (InterfaceProvider.Provide<IPlatform>().IsRunningOnWindows())
                {
                    var batchBooking = GetPainConfigSetting(config, isSalary ? "SalBatchBooking" : "FacBatchBooking");
                    var debitAdvice = GetPainConfigSetting(config, isSalary ? "SalDebitAdvice" : "FacDebitAdvice");
                    var chargeBearer = GetPainConfigSetting(config, isSalary ? "SalChargeBearer" : "FacChargeBearer");

                    string userBatchBooking = null;
                    string userDebitAdvice = null;
                    string userChargeBearer = null;
                    var registryPath = isSalary
                        ? @"Software\Quanotra\Crésus-salaires-8\Settings"
                        : @"Software\Quanotra\Crésus Facturation\Settings";
                    // OpenSubKey returns null when the key is absent; the three user values then
                    // stay null and only the file values count.
                    var regKey = Registry.CurrentUser.OpenSubKey(registryPath);
                    if (regKey != null)
                    {
                        userBatchBooking = regKey.GetValue(config, "PainBatchBooking");
                        userDebitAdvice = regKey.GetValue(config, "PainDebitAdvice");
                        userChargeBearer = regKey.GetValue(config, "PainChargeBearer");
                    }

                    // The registry value wins whenever it is non-null after EnsureNull; otherwise
                    // the file value is used. Example: registry PainBatchBooking "false" with file
                    // SalBatchBooking "true" gives false.
                    var usedBatchBooking = userBatchBooking.EnsureNull() ?? batchBooking.EnsureNull();
                    var usedDebitAdvice = userDebitAdvice.EnsureNull() ?? debitAdvice.EnsureNull();
                    var usedChargeBearer = userChargeBearer.EnsureNull() ?? chargeBearer.EnsureNull();

                    // Parsing is lenient: text such as "yes" for batch booking, or an unknown
                    // advice code, becomes null rather than an error.
                    var isBatchBooking = usedBatchBooking.ToBool();
                    var adviceMode = usedDebitAdvice.ToAdviceMode();
                    var chargeBearerEnum = usedChargeBearer.ToChargeBearer();
                    return Tuple.Create(isBatchBooking, adviceMode, chargeBearerEnum);
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Error trying to retrieve custom settings from PainConverter config");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
            }

            return Tuple.Create((bool?)null, (AdviceMode?)null, (string)null);
        }

        /// <summary>
        /// Maps a few bank codes to fixed BICs, ignoring leading zeros, so "08836" and "8836" both
        /// match the first case. Blank input and any other code give null.
        /// </summary>
        public static string GetSpecialBicFromBankCode(this string bankCode)
        {
            if (!string.IsNullOrWhiteSpace(bankCode))
            {
                switch (bankCode.TrimStart('0'))
                {
                    case "8836":
                        return "COBACHZHXXX";
                    case "8705":
                        return "SGABCHZZXXX";
                    case "8710":
                        return "CIALCHBBXXX";
                }
            }

            return null;
        }

        /// <summary>
        /// Only "true" or "false", in any letter case, are accepted; anything else counts as unset
        /// (null).
        /// </summary>
        private static bool? ToBool(this string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            switch (source.ToUpperInvariant())
            {
                case "TRUE":
                    return true;
                case "FALSE":
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps debtor, creditor, shared and slev, case-insensitively, onto the ChargeBearers
        /// constants; any other text gives null.
        /// </summary>
        private static string ToChargeBearer(this string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            switch (source.ToLowerInvariant())
            {
                case "debtor":
                    return BorneByDebtor;
                case "creditor":
                    return BorneByCreditor;
                case "shared":
                    return Shared;
                case "slev":
                    return Slev;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A registry value of a non-string type becomes null through the as cast. Non-blank values
        /// are logged and then returned unchanged.
        /// </summary>
        private static string GetValue(this RegistryKey registryKey, IUserConfig config, string name)
        {
            var value = registryKey.GetValue(name) as string;
            if (!string.IsNullOrWhiteSpace(value))
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(
                    config,
                    "Retrieved custom PainConverter setting for {0} having value {1} from user registry",
                    name,
                    value);
            }

            return value;
        }

        /// <summary>
        /// Returns the value for key from the cached settings file. It returns null when the file
        /// is absent, unreadable or blank, or has no matching entry. The first call fixes the cache
        /// for the whole process.
        /// </summary>
        private static string GetPainConfigSetting(IUserConfig config, string key)
        {
            if (PainSettingsContent == null)
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();

                // The folder comes from the PainConverterFolder configuration entry. Without it, a
                // folder named Pain next to the program folder is used.
                var folderPath = InterfaceProvider.Provide<IConfiguration>().GetString("PainConverterFolder").EnsureNull()
                    ?? fileSystem.CombinePath(fileSystem.GetProgramFolderPath(), "..", "Pain");
                var configFile = fileSystem.CombinePath(folderPath, "PainConverter.exe.user.config");
                try
                {
                    if (fileSystem.FileExists(config, configFile))
                    {
                        PainSettingsContent = fileReader.Read(config, configFile);
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Loaded PainConverter settings file from path {0}", configFile);
                    } else {
                        PainSettingsContent = "";
                    }
                }
                catch (Exception ex)
                {
                    // A read failure also caches an empty string, so the load is not retried on
                    // later calls.
                    PainSettingsContent = "";
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Could not load PainConverter settings file from path {0}", configFile);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                }
            }

            if (string.IsNullOrWhiteSpace(PainSettingsContent))
            {
                return null;
            }

            // The key is inserted into the pattern as it stands. Entries must look like <add
            // key="SalBatchBooking" value="true"/>, with only spaces between the attributes and no
            // space before "/>". The lazy group captures the value, here "true".
            var regex = new Regex($"<add key=\"{key}\" *?value=\"(.+?)\"\\/>");
            var result = regex.Match(PainSettingsContent);
            if (result.Success)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(
                    config,
                    "Retrieved custom PainConverter setting for {0} having value {1} from user.config file",
                    key,
                    result.Groups[1].Value);
                return result.Groups[1].Value;
            }

            return null;
        }
    }
}
