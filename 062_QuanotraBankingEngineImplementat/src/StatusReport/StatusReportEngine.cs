/*
 * Keeps status reports keyed by payment id, driven by events. SetStatusReports and
 * DeleteStatusReport do not touch storage themselves; they only emit events. OnEvent is where
 * stored elements are inserted, replaced or removed. Reports are accepted only when their order
 * exists. GetStatusReport rebuilds a stored report from its JSON text.
 */
using Quanotra.Banking.Base.Json;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.StatusReport;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Model.StatusReport.Factories;
using Quanotra.Banking.Storage.Database;

using System.Collections.Generic;

using Quanotra.Banking.Engine.Implementation.Utils;

using LiteDB;

namespace Quanotra.Banking.Engine.Implementation.StatusReport
{
    using StatusReport = global::Quanotra.Banking.Model.StatusReport;
    using Payment = global::Quanotra.Banking.Engine.Payment;


    internal class StatusReportEngine : Engine, IStatusReportEngine
    {
        public StatusReportEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "StatusReports", "PaymentIdentification")
        {
        }

        public override void Dispose()
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            // Event types not listed here match no case and are ignored.
            switch (evt.Type)
            {
                case "StatusReportsCreated":
                    this.InsertElements((evt as IStatusReportsCreated).Reports);
                    break;
                case "StatusReportsUpdated":
                    this.ReplaceElements((evt as IStatusReportsUpdated).Reports);
                    break;
                case "StatusReportDeleted":
                    this.DeleteElement((evt as IStatusReportDeleted).PaymentId);
                    break;
                case "OrderDeleted":
                    // Unlike the other cases, this deletes from the collection directly. It
                    // removes every report whose OrderId equals the deleted order's id, possibly
                    // none.
                    this.Collection.DeleteMany(Query.EQ("OrderId", (evt as IOrderDeleted).OrderId));
                    break;
            }
        }

        /// <summary>
        /// Existence is checked against stored reports. For example, three reports where one has an
        /// unknown order and one is already stored produce one created event and one updated event,
        /// each with one report.
        /// </summary>
        public void SetStatusReports(IUserConfig config, params IStatusReport[] statusReports)
        {
            Payment.IOrderEngine orderEngine = EngineProvider.Get<Payment.IOrderEngine>();
            var createList = new List<IStatusReport>();
            var updateList = new List<IStatusReport>();
            foreach(var statusReport in statusReports)
            {
                if (orderEngine.OrderExists(config, statusReport.OrderId))
                {
                    if (!this.StatusReportExists(config, statusReport.PaymentIdentification))
                        createList.Add(statusReport);
                    else
                        updateList.Add(statusReport);
                }
            }
            // An empty list emits nothing, so a call whose orders are all unknown changes nothing.
            if(createList.Count > 0)
            {
                this.EmitEvent(config, EventFactory.StatusReportsCreated(createList.ToArray()));
            }
            if(updateList.Count > 0)
            {
                this.EmitEvent(config, EventFactory.StatusReportsUpdated(updateList.ToArray()));
            }
        }

        public void DeleteStatusReport(IUserConfig config, string paymentId)
        {
            // A payment id with no stored report emits no event.
            if (this.StatusReportExists(config, paymentId))
            {
                this.EmitEvent(config, EventFactory.StatusReportDeleted(paymentId));
            }
        }

        public StatusReport.IStatusReport GetStatusReport(IUserConfig config, string paymentId)
        {
            // The factory is used through its JSON-serializable interface, which supplies
            // CreateFromJson.
            IJsonSerializable<IStatusReport> factory = InterfaceProvider.Provide<IStatusReportFactory>();
            string json = this.GetElement(paymentId);
            return factory.CreateFromJson(json);
        }

        public bool StatusReportExists(IUserConfig config, string paymentId)
        {
            return this.ElementExists(paymentId);
        }
    }
}
