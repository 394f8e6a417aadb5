/*
 * Receives EBICS root elements for tracing, one element per call.
 */
namespace Quanotra.Ebics.Core.Interfaces
{
    public interface ITraceManager
    {
        void Trace(IEbicsRootElement element);
    }
}
