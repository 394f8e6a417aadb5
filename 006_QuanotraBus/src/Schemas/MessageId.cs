namespace Quanotra.Bus.Schemas;

/// <summary>
/// Position of a message in its topic; ids grow with each message and 0 means none.
/// </summary>
public readonly record struct MessageId(long Value) : System.IComparable<MessageId>
{
	public bool IsEmpty() => this.Value == 0;

	public int CompareTo(MessageId other) => this.Value.CompareTo (other.Value);

	public static bool operator < (MessageId a, MessageId b) => a.Value < b.Value;
	public static bool operator > (MessageId a, MessageId b) => a.Value > b.Value;
	public static bool operator <= (MessageId a, MessageId b) => a.Value <= b.Value;
	public static bool operator >= (MessageId a, MessageId b) => a.Value >= b.Value;
}
