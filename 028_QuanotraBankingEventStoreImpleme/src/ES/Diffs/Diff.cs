/*
 * Immutable record of one change: a type label, a sequence number kept as text, and an untyped
 * payload.
 */
using System;

namespace Quanotra.Banking.EventStore.Implementation.ES.Diffs
{
  internal class Diff
  {
    public Diff(string type, string sequenceNumber, object payload)
    {
      Type = type;
      SequenceNumber = sequenceNumber;
      Payload = payload;
    }

    public string Type { get; }
    public string SequenceNumber { get; }
    public object Payload { get; }
  }
}
