/*
 * Declares storage of BVR notifications keyed by string id. Most state changes take a params array
 * of ids, so one call can ack, unack, remove, restore or delete several slips; UpdateBvr and
 * ValidateBvr each work on one. Lookups go by id, by client number or QR-IBAN, or by reference
 * number.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Bvr
{
    public interface IBvrEngine
    {
        /// <summary>
        /// Accepts any number of notifications and returns an int paired with a sequence of
        /// strings.
        /// </summary>
        Tuple<int, IEnumerable<string>> AddBvrs(IUserConfig config, params IBvrNotification[] bvrs);
        void AckBvrs(IUserConfig config, params string[] bvrIds);
        void UnackBvrs(IUserConfig config, params string[] bvrIds);
        void RemoveBvrs(IUserConfig config, params string[] bvrIds);
        void RestoreBvrs(IUserConfig config, params string[] bvrIds);
        void UpdateBvr(IUserConfig config, string bvrId, string clientBvrNumber, IParty creditor, string v11Line);
        void ValidateBvr(IUserConfig config, string bvrId, IValidationReport report);
        void DeleteBvrs(IUserConfig config, params string[] bvrIds);

        bool BvrExists(IUserConfig config, string bvrId);
        IBvrNotification GetBvr(IUserConfig config, string bvrId);
        IEnumerable<IBvrNotification> GetBvrs(IUserConfig config, string[] bvrsIds);
        /// <summary>
        /// Matches on either the client number or the QR-IBAN; by default only unacknowledged slips
        /// are returned.
        /// </summary>
        IEnumerable<IBvrNotification> GetBvrsFromClientNumberOrQrIban(IUserConfig config, string clientBvrNumber, string clientQrIban, BvrStatuses status = BvrStatuses.Unacked);
        /// <summary>
        /// Returns a sequence, allowing several slips to share one reference.
        /// </summary>
        IEnumerable<IBvrNotification> GetBvrsFromReferenceNumber(IUserConfig config, string referenceNumber);
    }
}
