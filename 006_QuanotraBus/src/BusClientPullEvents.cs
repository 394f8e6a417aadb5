/*
 * Holds a long Next and an int Count as one immutable value. Two instances are equal only when
 * both fields match, and the == and != operators and the hash code follow that same rule.
 */
namespace Quanotra.Bus;

public readonly struct BusClientPullEvents(long next, int count) : System.IEquatable<BusClientPullEvents>
{
    public long								Next { get; } = next;

    public int								Count { get; } = count;

    
    //	IEquatable<BusClientPullEvents>

    public bool Equals(BusClientPullEvents other)
    {
	    return this.Next == other.Next
	           && this.Count == other.Count;
    }

    
    //	System.Object

    public override bool Equals(object? obj)
    {
	    return obj is BusClientPullEvents other
	           && this.Equals (other);
    }

    public override int GetHashCode()
    {
	    // Hashes exactly the two fields that Equals compares, so equal values always produce the
	    // same hash.
	    return System.HashCode.Combine (this.Next, this.Count);
    }


    //	Operator implementations

    public static bool operator == (BusClientPullEvents a, BusClientPullEvents b)
    {
	    return a.Equals (b);
    }

    public static bool operator != (BusClientPullEvents a, BusClientPullEvents b)
    {
	    return ! (a == b);
    }
}
