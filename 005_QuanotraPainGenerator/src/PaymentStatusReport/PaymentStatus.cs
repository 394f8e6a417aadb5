namespace Quanotra.Pain.Generator.PaymentStatusReport
{
    // Premièrement, une critique:
    // Mettre l'acceptation (AcceptedWithChanges) en première position
    // n'est pas vraiment un choix judicieux.

    public enum PaymentStatus
    {
        /// <summary>
        /// The order of values sets their underlying numbers, so AcceptedWithChanges is 0.
        /// </summary>
        AcceptedWithChanges,
        Rejected
    }

}
