/*
 * Keeps one stored record per CLX access, keyed by Identification, by emitting creation, deletion
 * and update events and applying them in OnEvent. A created access starts with empty
 * synchronization dates and report ids, and an update replaces both maps at once. UpdateAccess
 * compares the given access with the stored one and emits only on a difference. The read methods
 * query the collection directly.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Clx.Factories;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Engine.Implementation.Clx
{
    class ClxEngine : Engine, Quanotra.Banking.Engine.Clx.IClxEngine
    {
        public ClxEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "ClxAccesses", "Identification")
        {
        }



        public override void Dispose()
        {

        }



        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {   
                case EventTypes.ClxAccessCreated:
                    var createdEvent = (IClxAccessCreated)evt;
                    // The factory builds the access from the event fields plus two new empty
                    // dictionaries, which stay empty until an update event replaces them.
                    this.InsertElements(InterfaceProvider
                            .Provide<IClxAccessFactory>()
                            .Create(
                                    createdEvent.AccessId, 
                                    createdEvent.ClientId, 
                                    createdEvent.ContractNumber,
                                    new Dictionary<string, DateTime>(),
                                    new Dictionary<string, IEnumerable<IClxReportId>>()));
                    break;
            
                case EventTypes.ClxAccessDeleted:
                    this.DeleteElement(((IClxAccessDeleted)evt).AccessId);
                    break;

                case EventTypes.ClxAccessUpdated:
                    // The anonymous object takes its property names from the event members,
                    // LastSynchronizationDates and ReportIds, which are the fields patched on the
                    // stored element.
                    this.UpdateElement(
                        new
                        {
                            ((IClxAccessUpdated)evt).LastSynchronizationDates,
                            ((IClxAccessUpdated)evt).ReportIds
                        },
                        ((IClxAccessUpdated)evt).AccessId);
                    break;

                default:
                    break;
            }
        }



        public void CreateAccess(
            IUserConfig config, 
            Guid accessId, 
            string clientId, 
            string contractNumber)
        {
            // No existence check is made for accessId before the creation event is emitted.
            this.EmitEvent(config, 
                EventFactory.ClxAccessCreated(
                    accessId, clientId, contractNumber));
        }



        public void DeleteAccess(
            IUserConfig config,
            Guid accessId)
        {
            this.EmitEvent(config,
                EventFactory.ClxAccessDeleted(
                    accessId));
        }



        public void UpdateAccess(
            IUserConfig config,
            IClxAccess access)
        {
            // Reads the stored access first; the factory's AreEqual decides whether anything
            // changed, and an unchanged access emits no event.
            var currentAccess = 
                this.GetAccess(config, access.Identification);

            if (!InterfaceProvider
                .Provide<IClxAccessFactory>()
                .AreEqual(currentAccess, access))
            {
                this.EmitEvent(config, 
                    EventFactory.ClxAccessUpdated(
                        access.Identification, 
                        access.LastSynchronizationDates, 
                        access.ReportIds));
            }
        }



        public IClxAccess GetAccess(
            IUserConfig config, 
            Guid accessId)
        {
            var factory = InterfaceProvider.Provide<IClxAccessFactory>();
            var json    = this.GetElement(accessId);

            return factory.CreateFromJson(json);
        }



        public IEnumerable<Guid> GetExistingAccesses(
            IUserConfig config,
            string clientId,
            string contractNumber)
        {
            // Both the client id and the contract number must match. The Identification of each
            // matching document is returned as a Guid, and the list is empty if none match.
            return this.Collection
                .Find(
                    Query.And(
                        Query.EQ("ClientId", clientId),
                        Query.EQ("ContractNumber", contractNumber)
                        ))
                .Select(doc => doc["Identification"].AsGuid)
                .ToList();
        }



        public bool AccessExists(
            IUserConfig config, 
            Guid accessId)
        {
            // config is not used; existence depends only on the access id.
            return this.ElementExists(accessId);
        }
    }
}
