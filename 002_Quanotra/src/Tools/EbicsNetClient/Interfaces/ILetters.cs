namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Initialization letters of a user
    /// </summary>
    public interface ILetters {
        /// <summary>
        /// Letter for the user's saved a005 certificate
        /// </summary>
        byte[] A005Letter { get; }

        /// <summary>
        /// Letter for the user's saved e002 certificate
        /// </summary>
        byte[] E002Letter { get; }

        /// <summary>
        /// Letter for the user's saved x002 certificate
        /// </summary>
        byte[] X002Letter { get; }
    }
}
