/*
 * Works out the updates-subscription state for the product behind the open file, reusing a stored
 * state while it still applies and otherwise asking a validation server. Check first maps the file
 * to a product kind: GestionPE if the mandate says so, otherwise by file extension. It then looks
 * up that installed product's licence and returns the stored state if it has the same key, is
 * activated and its stored date has not passed. Otherwise GetCurrentState answers evaluation keys
 * locally or calls SendValidationRequest, and Check stores the result only when it carries no
 * error code. The single instance is created lazily and reads the validation URL once from
 * configuration.
 */
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System;
using System.Text;
using System.Net.Http.Headers;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage;
using Quanotra.Cid;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Storage.File;
using Newtonsoft.Json;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class UpdatesSubscriptionHelper
    {
        private static UpdatesSubscriptionHelper instance = null;

        public static UpdatesSubscriptionHelper Instance
        {
            get
            {
                // Created on first access, with no locking around the check.
                if (instance == null)
                {
                    instance = new UpdatesSubscriptionHelper();
                }

                return instance;
            }
        }

        private readonly string ValidationUrl;

        private static readonly Regex EvaluationLicencePattern = new Regex(@"^\d\d000-000000-0000-000000$");

        private UpdatesSubscriptionHelper()
        {
            var configuration = InterfaceProvider.Provide<IConfiguration>();

            // The built-in default is used when the configuration value comes back null from
            // EnsureNull. SendValidationRequest appends the licence id directly to this value, so
            // any separator must already be part of it.
            this.ValidationUrl = configuration.GetString("UpdatesValidationUrl").EnsureNull() ?? "https://updates.example/v1/validate/synchro/";
        }

        public UpdatesSubscriptionState Check(ProcessingContext context, string fileId)
        {
            // Without a file path there is nothing to derive a product from, so no state is
            // returned.
            if (string.IsNullOrWhiteSpace(context.Config.FilePath))
            {
                return null;
            }

            // IsGestionPE loads the mandate before the extension is looked at, and a true result
            // overrides any extension.
            CresusProductKind productKind = this.GetKindFromCresusFilePath(context.Config.FilePath, this.IsGestionPE(context, fileId));

            if (productKind == CresusProductKind.Unknown)
            {
                context.Logger.WriteGlobal("Could not get software kind from path {0}", context.Config.FilePath);

                return null;
            }

            string license = this.GetSoftwareLicence(productKind);

            // A missing licence produces a MissingLicense state, which is returned without being
            // stored.
            if (string.IsNullOrWhiteSpace(license))
            {
                context.Logger.WriteGlobal("Could not get software licence from path {0}", context.Config.FilePath);

                return new UpdatesSubscriptionState("", false, false, new DateTime(2000, 1, 31), SubscriptionErrorCode.MissingLicense);
            }

            var store = InterfaceProvider.Provide<ILicensesStore>();

            var info = store.GetSubscriptionState(context.Config, productKind).RunSync();

            UpdatesSubscriptionState currentState;

            // The stored state is reused only when its key matches the installed licence, it is
            // activated, and the local time is not later than the stored date. An unactivated
            // state, including any evaluation state built here, is therefore checked again on
            // every call.
            if (info != null && info.Item1.LicenseKey == license && info.Item1.Activated && DateTime.Now.CompareTo(info.Item2) <= 0)
            {
                return info.Item1;
            }

            currentState = this.GetCurrentState(context, license);

            // Only error-free results are stored, so a failed network check is retried on the next
            // Check instead of being cached.
            if (currentState.ErrorCode == SubscriptionErrorCode.None)
            {
                store.SetSubscriptionState(context.Config, productKind, currentState).RunSync();
            }

            return currentState;
        }

        private UpdatesSubscriptionState GetCurrentState(ProcessingContext context, string license)
        {
            // Keys matching the evaluation pattern are answered without a network call, as not
            // activated but evaluation.
            if (this.IsEvaluationLicence(license))
            {
                return new UpdatesSubscriptionState(license, false, true, new DateTime(2000, 1, 31), SubscriptionErrorCode.None);
            }

            Tuple<bool, DateTime> validationResponse = this.SendValidationRequest(context, license);

            // A null result covers both a non-OK status and a body that could not be parsed; both
            // are reported as UnavailableInternetConnection.
            if (validationResponse == null)
            {
                return new UpdatesSubscriptionState(license, false, false, new DateTime(2000, 1, 31), SubscriptionErrorCode.UnavailableInternetConnection);
            }

            return new UpdatesSubscriptionState(license, validationResponse.Item1, false, validationResponse.Item2, SubscriptionErrorCode.None);
        }

        private Tuple<bool, DateTime> SendValidationRequest(ProcessingContext context, string licenceId)
        {
            var networkClient = InterfaceProvider.Provide<INetworkClient>();

            string requestUrl = this.ValidationUrl + licenceId;

            Tuple<HttpStatusCode, string> response = networkClient.SendGetRequestAsync(requestUrl, context.Token, 30000, false).RunSync();

            if (response.Item1 != HttpStatusCode.OK)
            {
                string error = string.Format("The validation server is either unavailable or there is no Internet connection. Url: {0}, status code: {1}, error body: {2}", requestUrl, response.Item1, response.Item2);

                context.Logger.WriteGlobal("Error sending licence validation request");

                context.Logger.WriteGlobal(error);

                return null;
            }

            try
            {
                // The body must be JSON with status and date fields. If either field is absent,
                // calling ToString on it through dynamic throws, and the catch below returns null.
                dynamic dynResponse = JsonConvert.DeserializeObject(response.Item2);
                string status = dynResponse.status.ToString();
                string date = dynResponse.date.ToString();
                // Activated is true only for the exact status text Valid. The date must match
                // yyyy-MM-dd exactly, so a value with a time part fails ParseExact and ends in the
                // catch.
                return new Tuple<bool, DateTime>(status == "Valid", DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                context.Logger.WriteGlobal("Error parsing licence validation response");

                context.Logger.WriteGlobal(e.Message);

                return null;
            }
        }

        private string GetSoftwareLicence(CresusProductKind productKind)
        {
            // Installed products are keyed by kind, so this returns the licence of the product
            // with the requested kind, or null if no such product is installed.
            var dict = CresusProduct.GetInstalledProducts().ToDictionary(x => x.Kind, x => x.LicenseId);

            var pairs = dict.Where(pair => pair.Key == productKind).ToList();

            if (pairs.Any())
            {
                return pairs.First().Value;
            }

            return null;
        }

        private CresusProductKind GetKindFromCresusFilePath(string cresusFilePath, bool isGestionPE)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            // The path is lower-cased first so that upper-case extensions such as SALX match the
            // lower-case cases below.
            string extension = fileSystem.GetExtension(cresusFilePath.ToLowerInvariant());

            if (isGestionPE)
            {
                return CresusProductKind.GestionPE;
            }

            switch (extension)
            {
                case "fac":
                    return CresusProductKind.CresusFacturation;
                case "sal":
                case "salx":
                    return CresusProductKind.CresusSalaire;
                case "cre":
                    return CresusProductKind.CresusComptabilite;
                case "nmc":
                    return CresusProductKind.CresusMinistere;
                default:
                    return CresusProductKind.Unknown;
            }
        }

        private bool IsGestionPE(ProcessingContext context, string fileId)
        {
            var mandate = MandateHelper.Instance.LoadMandate(context.WithNoDispatchWarning(), fileId, false);

            return MandateHelper.Instance.IsGestionPE(mandate);
        }

        private bool IsEvaluationLicence(string licenceId)
        {
            return UpdatesSubscriptionHelper.EvaluationLicencePattern.IsMatch(licenceId);
        }
    }
}
