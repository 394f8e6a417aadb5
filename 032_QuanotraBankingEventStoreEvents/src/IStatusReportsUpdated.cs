using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.EventStore.Events
{
    /// <summary>
    /// Définit l'événement signalant que des états ont été mis à jour.
    /// </summary>
    public interface IStatusReportsUpdated : IDomainEvent
    {
        /// <summary>
        /// Obtient les états mis à jour.
        /// </summary>
        /// <value>Les états mis à jour.</value>
        IStatusReport[] Reports { get; }
    }
}
