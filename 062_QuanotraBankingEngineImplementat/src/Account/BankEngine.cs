/*
 * Keeps the "Banks" collection up to date from bank events and answers bank queries from it.
 * SetBank and DeleteBank never write to the collection themselves: they emit an event, and OnEvent
 * applies BankCreated, BankUpdated and BankDeleted and ignores every other type. Reads go to the
 * collection that OnEvent writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Engine.Implementation.Account
{
    /// <summary>
    /// Banks are stored in the "Banks" collection, keyed by "Identification".
    /// </summary>
    internal class BankEngine : Engine, IBankEngine
    {
        public BankEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "Banks", "Identification")
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "BankCreated":
                    this.InsertElements((evt as IBankCreated).Bank);
                    break;
                case "BankUpdated":
                    // ReplaceElements takes an array, so the single bank is wrapped in a
                    // one-element array.
                    this.ReplaceElements(new object[] { (evt as IBankUpdated).Bank });
                    break;
                case "BankDeleted":
                    this.DeleteElement((evt as IBankDeleted).BankId);
                    break;
            }
        }

        /// <summary>
        /// A bank whose id is stored is updated, any other is created.
        /// </summary>
        public void SetBank(IUserConfig config, IBank bank)
        {
            // Whether the id is already stored decides between an update event and a create event,
            // based on the collection as it is when the event is emitted.
            this.EmitEvent(config, this.BankExists(config, bank.Identification)
                ? EventFactory.BankUpdated(bank)
                : EventFactory.BankCreated(bank));
        }

        public void DeleteBank(IUserConfig config, Guid bankId)
        {
            // Deleting an unknown id emits nothing.
            if (this.BankExists(config, bankId))
            {
                this.EmitEvent(config, EventFactory.BankDeleted(bankId));
            }
        }

        public IBank GetBank(IUserConfig config, Guid bankId)
        {
            return InterfaceProvider.Provide<IBankFactory>().CreateFromJson(this.GetElement(bankId));
        }

        public IEnumerable<IBank> GetAllBanks(IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IBankFactory>();
            // Every stored bank is loaded and converted each time this is called.
            return this.Collection.FindAll().ToList(json => factory.CreateFromJson(json));
        }

        public bool BankExists(IUserConfig config, Guid bankId)
        {
            return this.ElementExists(bankId);
        }

        /// <summary>
        /// A stored bank is the same bank when its institution has the same bank code and BIC,
        /// whatever its id.
        /// </summary>
        public Guid? GetBankIfExists(IUserConfig config, IBank bank)
        {
            // Null-conditional access means two banks that both lack an institution compare equal.
            // The first match in collection order wins, and the result is null when nothing
            // matches.
            return this.GetAllBanks(config)
                .FirstOrDefault(stored => stored.Institution?.BankCode == bank.Institution?.BankCode && stored.Institution?.Bic == bank.Institution?.Bic)
                ?.Identification;
        }
    }
}
