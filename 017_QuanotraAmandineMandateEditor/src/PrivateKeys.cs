namespace Quanotra.Amandine.Mandate.Editor
{
    public static class PrivateKeys
    {
        /// <summary>
        /// Config id given to a GestionPE folder, which belongs to no stored mandate.
        /// </summary>
        public static string GestionPEId => "@GestionPE";
    }
}
