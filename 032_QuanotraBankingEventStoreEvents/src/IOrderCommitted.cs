namespace Quanotra.Banking.EventStore.Events
{
    /// <summary>
    /// Définit l'événement signalant qu'un ordre a été validé.
    /// </summary>
    public interface IOrderCommitted : IDomainEvent
    {
        /// <summary>
        /// Obtient le numéro identifiant l'ordre.
        /// </summary>
        /// <value>L'identifiant.</value>
        System.Guid OrderId { get; }

        /// <summary>
        /// Obtient la date de la commande.
        /// </summary>
        /// <value>La date.</value>
        System.DateTime Date { get; }
    }
}
