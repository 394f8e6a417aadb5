/*
 * Immutable serialized form of an envelope: a timestamp, a schema id, a message id, a subject and
 * the message JSON. The constructor turns a null subject into "" and rejects null JSON. As a
 * result, only the default value (Empty) can have null Subject or Json. Equality compares all five
 * fields.
 */
using Quanotra.Bus.Schemas;
using Quanotra.Net.Utilities;

namespace Quanotra.Bus;

public readonly struct BusEnvelopeData : System.IEquatable<BusEnvelopeData>
{
	public BusEnvelopeData
	(
		UnixSeconds	time,
		SchemaId	schemaId,
		MessageId	messageId,
		string?		subject,
		string		json
	)
	{
		this.Time      = time;
		this.SchemaId  = schemaId;
		this.Subject   = subject ?? "";
		this.MessageId = messageId;
		// A null json throws here, so any constructed instance has non-null Json; the default
		// struct is the one exception.
		this.Json      = json    ?? throw new System.ArgumentNullException (nameof (json));
	}

	public UnixSeconds Time { get; }
	
	public SchemaId						SchemaId  { get; }
	
	public string						Subject   { get; }
	
	public MessageId					MessageId { get; }
	public string						Json      { get; }


	/// <summary>
	/// Copies every other field unchanged and replaces only the message id.
	/// </summary>
	public BusEnvelopeData WithMessageId(MessageId messageId)
	{
		return new BusEnvelopeData (this.Time, this.SchemaId, messageId, this.Subject, this.Json);
	}

	/// <summary>
	/// Default struct value, so its Subject and Json are null; BusEnvelopeAny checks for a null
	/// Json to recognise this value.
	/// </summary>
	public static readonly BusEnvelopeData Empty;

	//	IEquatable

	public override bool Equals(object? obj)
	{
		return obj is BusEnvelopeData other
		       && this.Equals (other);
	}

	public override int GetHashCode()
	{
		return System.HashCode.Combine (this.Time, this.SchemaId, this.MessageId, this.Subject, this.Json);
	}


	//	Operator implementations

	public static bool operator == (BusEnvelopeData a, BusEnvelopeData b)
	{
		return a.Equals (b);
	}

	public static bool operator != (BusEnvelopeData a, BusEnvelopeData b)
	{
		return ! (a == b);
	}


	public bool Equals(BusEnvelopeData other)
	{
		// String fields use == here, which is an ordinal, case-sensitive comparison.
		return this.Time == other.Time
		       && this.SchemaId == other.SchemaId
		       && this.Subject == other.Subject
		       && this.MessageId == other.MessageId
		       && this.Json == other.Json;
	}
}
