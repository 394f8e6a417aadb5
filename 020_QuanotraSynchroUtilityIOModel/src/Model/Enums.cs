namespace Obretec.Synchro.Model
{
    /// <summary>
    /// Kind of a synchronised folder, named after the accounting document it holds
    /// (Compta .cre, Nmc .nmc, SalaireXml .salx, CreditXml .fac, BvrXml .crb, ListeFactureXml .crx).
    /// </summary>
    public enum ProcessorType
    {
        Compta,
        Nmc,
        SalaireXml,
        CreditXml,
        BvrXml,
        ListeFactureXml,
        Gaia,
        Abacus,
        AbacusWithOptionPaie,
        Obsolete,
        Permanent,
    }

    public enum MandateType
    {
        Sharing,
        Private,
        SME,
    }

    public enum AttachState
    {
        None,
        FreeOrFilessAvaibable,
    }

    public enum BucketStatus
    {
        NotUpdated,
    }
}
