/*
 * Read-only holder for three byte arrays named for the A005, E002 and X002 roles. The constructor
 * takes them in the order A005, E002, X002, which differs from the A005, X002, E002 order used by
 * CertificateManager, so callers must pass arguments in this order.
 */
namespace Quanotra.Ebics.Core.Client
{
    public class Letters
    {
        public Letters(byte[] a005Letter, byte[] e002Letter, byte[] x002Letter)
        {
            this.a005Letter = a005Letter;
            this.e002Letter = e002Letter;
            this.x002Letter = x002Letter;
        }
        public byte[] A005Letter
        {
            get
            {
                return this.a005Letter;
            }
        }
        public byte[] E002Letter
        {
            get
            {
                return this.e002Letter;
            }
        }
        public byte[] X002Letter
        {
            get
            {
                return this.x002Letter;
            }
        }

        private byte[] a005Letter;
        private byte[] e002Letter;
        private byte[] x002Letter;
    }
}
