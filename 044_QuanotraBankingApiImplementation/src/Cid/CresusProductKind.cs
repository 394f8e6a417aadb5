namespace Quanotra.Cid
{
    /// <summary>
    /// The desktop products whose licence carries an updates subscription.
    /// </summary>
    public enum CresusProductKind
    {
        Unknown,
        CresusComptabilite,
        CresusFacturation,
        CresusSalaire,
        CresusMinistere,
        GestionPE,
    }
}
