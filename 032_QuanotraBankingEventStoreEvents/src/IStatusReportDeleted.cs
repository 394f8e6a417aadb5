namespace Quanotra.Banking.EventStore.Events
{
    /// <summary>
    /// Définit l'événement signalant qu'un état a été supprimé.
    /// </summary>
    public interface IStatusReportDeleted : IDomainEvent
    {
        /// <summary>
        /// Obtient l'identifiant de l'état supprimé.
        /// </summary>
        /// <value>L'identifiant supprimé.</value>
        string PaymentId { get; }
    }
}
