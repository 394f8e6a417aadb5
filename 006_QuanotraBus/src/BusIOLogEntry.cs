/*
 * Pairs a MessageId with a raw byte payload. The text constructor stores the text encoded as
 * UTF-8. Equality checks the id first, then compares the payloads byte by byte.
 */
using System;
using System.Text;
using Quanotra.Bus.Schemas;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace

namespace Quanotra.Bus;

public readonly struct BusIOLogEntry
	: System.IEquatable<BusIOLogEntry>
{
	public BusIOLogEntry(string text, MessageId messageId)
	{
		this.Data      = Encoding.UTF8.GetBytes (text);
		this.MessageId = messageId;
	}

	[UsedImplicitly]
	public BusIOLogEntry(System.ReadOnlyMemory<byte> data, MessageId messageId)
	{
		this.Data      = data;
		this.MessageId = messageId;
	}

	public System.ReadOnlyMemory<byte>	Data { get; }

	public MessageId					MessageId { get; }

	//	IEquatable

	public override bool Equals(object? obj)
	{
		return obj is BusIOLogEntry other
		       && this.Equals (other);
	}

	public override int GetHashCode()
	{
		// Hashes only the MessageId. Equal entries always share an id, so this stays consistent
		// with Equals; entries with the same id but different bytes collide in the hash yet remain
		// unequal.
		return System.HashCode.Combine (this.MessageId);
	}


	//	Operator implementations

	public static bool operator == (BusIOLogEntry a, BusIOLogEntry b)
	{
		return a.Equals (b);
	}

	public static bool operator != (BusIOLogEntry a, BusIOLogEntry b)
	{
		return ! (a == b);
	}

	public bool Equals(BusIOLogEntry other)
	{
		if (this.MessageId == other.MessageId)
		{
			return this.Data.Span.SequenceEqual (other.Data.Span);
		}
		else
		{
			return false;
		}
	}
}
