namespace Quanotra.Banking.Transmission.PostFinance
{
    /// <summary>
    /// Each value is a single bit; the comments name the French document type.
    /// </summary>
    public enum FileType
    {
        Bvr = 0b10_0000_0000,           // Bulletin de versement
        DebitDirect = 0b1_0000_0000,    // Débit direct (DebitDirect)
        Statement = 0b1000_0000,        // Relevé de compte
        StatusReport = 0b100_0000,      // Statut de fichiers de paiement
        Notification = 0b100_0000,      // Avis de crédit
        DebitDirectStatusReport = 0b10_0000, // Statut de fichiers de débit direct
        DepotNotification = 0b1_0000,   // Avis de versement
        EDocument = 0b100_0000_0000,    // EDocuments
    }
}
