/*
 * Creates the command's payments and then records their currencies in a shared setting. Each
 * payment passes through AddInformationAndValidation and is logged by its custom identification.
 * All payments are then sent to the payment engine in one call. Their currencies go to
 * UpdateCurrencies, which merges them into the JSON list stored under Payments.Currencies.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Payment;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class CreatePaymentsCommandRunner : CommandRunner<CreatePaymentsCommand>
    {
        public override void Run()
        {
            this.CreatePayments(this.NewProcessingContext());
        }

        private void CreatePayments(ProcessingContext context)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();

            var paymentsCurrencies = this
                .Command.Payments
                .AddInformationAndValidation(context)
                .Do(payment => context.Logger.WriteLine(context.Config, "Creating payment with custom identification {0}", payment.CustomIdentification))
                .ToArray();

            paymentEngine.CreatePayments(
                this.Command.UserConfig,
                paymentsCurrencies);

            var currencies = paymentsCurrencies.Select(payment => payment.Currency).ToList();

            this.UpdateCurrencies(context, currencies);
        }

        private void UpdateCurrencies(ProcessingContext context, IEnumerable<string> paymentCurrencies)
        {
            var currenciesSetting = context.Settings.Get("Payments.Currencies", true);
            var currencies = !string.IsNullOrWhiteSpace(currenciesSetting) ?
                JsonConvert.DeserializeObject<List<string>>(currenciesSetting) : new List<string>();

            var commonCurrencies = new List<string>()
            {
                "CHF",
                "EUR"
            };

            // Example: stored ["EUR","USD"] and payments in GBP and EUR give GBP, EUR, CHF after
            // Distinct, then GBP and CHF after Except, so ["EUR","USD","GBP","CHF"] is saved.
            // Matching is case-sensitive, and CHF and EUR are always added if missing.
            var newCurrencies = paymentCurrencies
                .Concat(commonCurrencies)
                .Distinct()
                .Except(currencies)
                .ToList();

            // The setting is rewritten only when a code is new. The stored order is kept, and new
            // codes are appended at the end.
            if (newCurrencies.Any())
            {
                var concatenatedCurrenciesList = currencies.Concat(newCurrencies).ToList();
                context.Settings.Set(context.Config, "Payments.Currencies", JsonConvert.SerializeObject(concatenatedCurrenciesList), true);
            }
        }
    }
}
