/*
 * Manages BVR notifications as event-sourced elements keyed by Identification. The public command
 * methods filter their input against the collection and emit one event per call, and OnEvent
 * applies those event types to the collection by inserting, patching fields or deleting. Status
 * moves between Unacked, Acked and Removed through ack, unack, remove and restore, and a restore
 * sets Unacked again. Query methods read the collection directly and rebuild notifications with
 * the notification factory. The config argument reaches EmitEvent but is not used by the existence
 * checks or the reads.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Storage.Database;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Engine.Implementation.Bvr
{
    class BvrEngine : Engine, Quanotra.Banking.Engine.Bvr.IBvrEngine
    {
        public BvrEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "Bvrs", "Identification")
        {
        }



        public override void Dispose()
        {
            return;
        }



        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            // Each case patches only the listed properties through an anonymous object, so other
            // stored fields such as Report survive status changes; event types not listed are
            // ignored.
            switch (evt.Type)
            {
                case EventTypes.BvrsCreated:
                    this.InsertElements(((IBvrsCreated)evt).Bvrs);
                    break;

                case EventTypes.BvrsAcked:
                    this.UpdateElements(new { Status = BvrStatuses.Acked },
                        ((IBvrsAcked)evt).BvrIds);
                    break;

                case EventTypes.BvrsRemoved:
                    this.UpdateElements(new { Status = BvrStatuses.Removed },
                        ((IBvrsRemoved)evt).BvrIds);
                    break;

                case EventTypes.BvrsUnacked:
                    this.UpdateElements(new { Status = BvrStatuses.Unacked },
                        ((IBvrsUnacked)evt).BvrIds);
                    break;

                // Restoring lands on the same status as unacking, not on whatever status preceded
                // the removal.
                case EventTypes.BvrsRestored:
                    this.UpdateElements(new { Status = BvrStatuses.Unacked },
                        ((IBvrsRestored)evt).BvrIds);
                    break;

                case EventTypes.BvrValidated:
                    this.UpdateElement(new { Report = ((IBvrValidated)evt).Report },
                        ((IBvrValidated)evt).BvrId);
                    break;

                case EventTypes.BvrUpdated:
                    var updated = (IBvrUpdated)evt;
                    this.UpdateElement(new 
                        { 
                            ClientBvrNumber = updated.ClientBvrNumber, 
                            Creditor        = updated.Creditor,
                            V11Line         = updated.V11Line 
                        },
                        updated.BvrId);
                    break;

                case EventTypes.BvrsDeleted:
                    this.DeleteElements(((IBvrsDeleted)evt).BvrIds);
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Returns the number of notifications emitted and the file names that produced nothing
        /// new. The input is reduced to the first notification per Identification, ids already
        /// stored are dropped, and the rest get status Unacked. Duplicates are file names of the
        /// reduced input that appear on no added notification: for A (file x, stored), B (file x,
        /// new) and C (file y, stored), only B is added and the list is [y], since x also brought
        /// B.
        /// </summary>
        public Tuple<int, IEnumerable<string>> AddBvrs(
            IUserConfig config, 
            params IBvrNotification[] bvrs)
        {
            // Locally remove duplicates.
            var input = bvrs
                .GroupBy(bvr => bvr.Identification)
                .Select(group => group.First())
                .ToList();

            // Only keep new bvr notifications.
            var toAdd = input
                .Where(bvr => !this.BvrExists(config, bvr.Identification))
                .Select(bvr => bvr.WithStatus(BvrStatuses.Unacked))
                .ToArray();

            // Keep track of files for which BVR notification already exist.
            var duplicates = input
                .Select(bvr => bvr.FileName)
                .Except(toAdd.Select(bvr => bvr.FileName))
                .Distinct()
                .ToList();

            // Emit an event only if there are new notifications.
            if (toAdd.Count() > 0)
            {
                // The whole batch goes out as a single BvrsCreated event, which OnEvent inserts as
                // elements.
                this.EmitEvent(config, EventFactory.BvrsCreated(toAdd));
            }

            // When every id already exists, the count is zero and the list holds each distinct
            // input file name.
            return new Tuple<int, IEnumerable<string>>
            (
                toAdd.Count(), duplicates
            );
        }



        public void AckBvrs(
            IUserConfig config, 
            params string[] bvrIds)
        {
            // Unknown ids are skipped. The Where is deferred, so it runs once for Count and again
            // for ToArray, calling BvrExists twice per id.
            var idsToAck = bvrIds
                .Where(bvrId => this.BvrExists(config, bvrId))
                ;

            if (idsToAck.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvrsAcked(idsToAck.ToArray()));
            }
        }



        public void UnackBvrs(
            IUserConfig config, 
            params string[] bvrIds)
        {
            // Same filtering as AckBvrs; the resulting BvrsUnacked event sets the status back to
            // Unacked.
            var idsToUnack = bvrIds
                .Where(bvrId => this.BvrExists(config, bvrId))
                ;

            if (idsToUnack.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvrsUnacked(idsToUnack.ToArray()));
            }
        }



        public void RemoveBvrs(
            IUserConfig config, 
            params string[] bvrIds)
        {
            // Same filtering as AckBvrs; removal only changes the status to Removed and keeps the
            // element.
            var idsToRemove = bvrIds
                .Where(bvrId => this.BvrExists(config, bvrId))
                ;

            if(idsToRemove.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvrsRemoved(idsToRemove.ToArray()));
            }
        }



        public void RestoreBvrs(
            IUserConfig config, 
            params string[] bvrIds)
        {
            // Same filtering as AckBvrs; the BvrsRestored event also sets the status to Unacked.
            var idsToRestore = bvrIds
                .Where(bvrId => this.BvrExists(config, bvrId))
                ;

            if (idsToRestore.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvrsRestored(idsToRestore.ToArray()));
            }
        }



        public void DeleteBvrs(
            IUserConfig config, 
            params string[] bvrIds)
        {
            // Unlike RemoveBvrs, the BvrsDeleted event makes OnEvent delete the elements from the
            // collection.
            var idsToDelete = bvrIds
                .Where(bvrId => this.BvrExists(config, bvrId))
                ;

            if (idsToDelete.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvrsDeleted(idsToDelete.ToArray()));
            }
        }



        public void ValidateBvr(
            IUserConfig config, 
            string bvrId, 
            IValidationReport report)
        {
            // Emitted without checking that bvrId exists; OnEvent stores the report on that
            // element.
            this.EmitEvent(config, EventFactory.BvrValidated(bvrId, report));
        }



        public void UpdateBvr(
            IUserConfig config, 
            string bvrId, 
            string clientBvrNumber, 
            IParty creditor, 
            string v11Line)
        {
            // Also emitted without an existence check; OnEvent overwrites ClientBvrNumber,
            // Creditor and V11Line together.
            this.EmitEvent(config,
                EventFactory.BvrUpdated(bvrId, clientBvrNumber, creditor, v11Line));
        }



        public bool BvrExists(
            IUserConfig config, 
            string bvrId)
        {
            return this.ElementExists(bvrId);
        }
        
        

        public IBvrNotification GetBvr(
            IUserConfig config, 
            string bvrId)
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
            var json    = this.GetElement(bvrId);

            return factory.CreateFromJson(json);
        }



        public IEnumerable<IBvrNotification> GetBvrs(
            IUserConfig config, 
            string[] bvrsIds)
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();

            // Ids with no stored element are simply absent from the result, and each matched
            // document is rebuilt from its JSON.
            return this.Collection
                .Find(Query.In("Identification", new BsonArray(bvrsIds.Select(bvrId => new BsonValue(bvrId)))))
                .ToList(json => factory.CreateFromJson(json));
        }



        public IEnumerable<IBvrNotification> GetBvrsFromClientNumberOrQrIban(
            IUserConfig config,
            string clientBvrNumber,
            string clientQrIban,
            BvrStatuses status = BvrStatuses.Unacked)
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
            // Both inputs are canonicalized first, so the queries below compare canonical forms.
            var cleanBvrNumber = FormatUtils.Instance.CanonicalizeBvrNumber(clientBvrNumber);
            var cleanQrIban    = FormatUtils.Instance.CanonicalizeIban(clientQrIban);
            BsonExpression query = null;

            // With both values present a document matches on either field; with one, only that
            // field is tested; with neither, an exception is thrown before any query runs.
            if (!string.IsNullOrWhiteSpace(cleanBvrNumber) && !string.IsNullOrWhiteSpace(cleanQrIban))
            {
                query = Query.Or(
                    Query.EQ("ClientBvrNumber", cleanBvrNumber),
                    Query.EQ("ClientQrIban", cleanQrIban));
            }
            else if (!string.IsNullOrWhiteSpace(cleanBvrNumber) && string.IsNullOrWhiteSpace(cleanQrIban))
            {
                query = Query.EQ("ClientBvrNumber", cleanBvrNumber);
            }
            else if (string.IsNullOrWhiteSpace(cleanBvrNumber) && !string.IsNullOrWhiteSpace(cleanQrIban))
            {
                query = Query.EQ("ClientQrIban", cleanQrIban);
            }
            else
            {
                throw new Exception("Canno get bvr notification bvr number and qr iban are null");
            }

            // The status filter is always combined with the chosen query, so by default only
            // Unacked notifications come back; statuses are matched by their enum name string.
            return this.Collection
                .Find(Query.And(
                    Query.EQ("Status", status.ToString()),
                    query))
                .ToList(json => factory.CreateFromJson(json));
        }
        public IEnumerable<IBvrNotification> GetBvrsFromReferenceNumber(
            IUserConfig config, 
            string referenceNumber)
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();

            // Exact match on the reference number as given, with no canonicalization, unlike the
            // client number lookup.
            return this.Collection
                .Find(Query.EQ("BvrReferenceNumber", referenceNumber))
                .ToList(json => factory.CreateFromJson(json));
        }



        private bool BvrExists(IUserConfig config, BvrStatuses status, string bvrId)
        {
            // Existence check restricted to elements whose Status string equals the given status.
            return this.FilteredElementExists(bvrId, Query.EQ("Status", status.ToString()));
        }
    }
}
