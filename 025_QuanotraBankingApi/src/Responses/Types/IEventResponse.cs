/*
 * An IResponse that carries one IEvent, whose Type gives its kind.
 */
namespace Quanotra.Banking.Api.Responses.Types
{
    public interface IEventResponse : IResponse
    {
        IEvent Event { get; }
    }
}
