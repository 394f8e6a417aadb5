using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Certificates {
    /// <summary>
    /// Software representation of a letter for certificat
    /// This is a internal class, use ILetters interface
    /// </summary>
    internal class Letters : ILetters {
        public Letters(byte[] a002Letter, byte[] e002Letter, byte[] x002Letter) {
            // The a002Letter argument is stored in A005Letter; the name change stops at the
            // constructor boundary.
            this.A005Letter = a002Letter; 
            this.E002Letter = e002Letter;
            this.X002Letter = x002Letter;
        }

        public byte[] A005Letter { get; }

        public byte[] E002Letter { get; }

        public byte[] X002Letter { get; }
    }
}
