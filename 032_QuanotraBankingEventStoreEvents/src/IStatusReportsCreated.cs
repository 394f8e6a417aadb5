using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.EventStore.Events
{
    /// <summary>
    /// Définit l'événement signalant que des états ont été créés.
    /// </summary>
    public interface IStatusReportsCreated : IDomainEvent
    {
        /// <summary>
        /// Obtient les états créés.
        /// </summary>
        /// <value>Les états créés.</value>
        IStatusReport[] Reports { get; }
    }
}
