/*
 * Receives asynchronous notifications carrying envelope data for a named topic.
 */
using System.Threading.Tasks;

namespace Quanotra.Bus.Hubs
{
    public interface IBusEventHubSkink
    {
        Task Notify(string topicName, BusEnvelopeData data);
    }
}
