/*
 * Minimal event shape holding only a type string, for reading an event's type alone.
 */
using Newtonsoft.Json;

namespace Quanotra.Banking.EventStore.Implementation.ES
{
  internal class DomainEventStub
  {
    public DomainEventStub(string type)
    {
      Type = type;
    }

    public string Type { get; }
  }
}
