/*
 * Creates an order for an existing IBAN account. Options the command leaves null are taken from
 * the account's generation options. Run first asks the account engine whether the account exists
 * and throws ArgumentException if it does not. Persist then loads the account and casts it to
 * IIbanAccount before calling the order engine.
 */
using System;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class CreateOrderCommandRunner : CommandRunner<CreateOrderCommand>
    {
        public override void Run()
        {
            if (!this.AccountExists(this.Command.IbanAccountId))
            {
                throw new System.ArgumentException($"Banking account with id {this.Command.IbanAccountId} does not exist");    
            }

            this.Persist();
        }

        private void Persist()
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();
            var accountEngine = EngineProvider.Get<IBankAccountEngine>();
            var account = (IIbanAccount) accountEngine.GetAccount(this.Command.UserConfig, this.Command.IbanAccountId);

            // Each option takes the command value when set and otherwise the account's generation
            // option; a null GenerationOptions makes that fallback null. IsSalary goes through
            // ToValue after the merge, and ChargeBearer goes through EnsureNull on both sides
            // before the fallback is chosen.
            orderEngine.CreateOrder(
                this.Command.UserConfig,
                this.Command.OrderId,
                this.Command.IbanAccountId,
                this.Command.Title,
                this.Command.Text,
                (this.Command.IsSalary ?? account.GenerationOptions?.IsSalary).ToValue(),
                this.Command.BatchBooking ?? account.GenerationOptions?.BatchBooking,
                this.Command.AdviceMode ?? account.GenerationOptions?.AdviceMode,
                this.Command.IsoSpecifications ?? account.GenerationOptions?.IsoSpecifications,
                this.Command.ChargeBearer.EnsureNull() ?? account.GenerationOptions?.ChargeBearer.EnsureNull());
        }

        private bool AccountExists(Guid accountId)
        {
            return EngineProvider.Get<IBankAccountEngine>().AccountExists(this.Command.UserConfig, accountId);
        }
    }
}
