/*
 * Pairs one transferred IFile with a double progress value.
 */
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Transmission.Communication
{
    public interface ITransmissionPacket
    {
        IFile File { get; }
        double Progression { get; }
    }
}
