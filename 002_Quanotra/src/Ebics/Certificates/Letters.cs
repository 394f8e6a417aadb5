/*
 * Get-only holder of three letter byte arrays behind ILetters, kept by reference; the
 * constructor's a002Letter argument is what A005Letter returns.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Certificates
{
    internal class Letters : ILetters
    {
        public Letters(byte[] a002Letter, byte[] e002Letter, byte[] x002Letter)
        {
            this.A005Letter = a002Letter;
            this.E002Letter = e002Letter;
            this.X002Letter = x002Letter;
        }

        public byte[] A005Letter
        {
            get;
        }

        public byte[] E002Letter
        {
            get;
        }

        public byte[] X002Letter
        {
            get;
        }
    }
}
