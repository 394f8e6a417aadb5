/*
 * Validated topic name made only of lowercase ASCII letters, digits and hyphens. The default value
 * holds a null name; it is the Empty topic and is displayed as "<null>". Parse maps "<null>" back
 * to that default, so ToString and Parse round-trip even for Empty. Equality is ordinal on the
 * stored name.
 */
using System.Linq;

namespace Quanotra.Bus;

public readonly struct BusTopic : System.IEquatable<BusTopic>
{
    public BusTopic(string name)
    {
        // An empty string also throws ArgumentNullException, not an ArgumentException.
        if (string.IsNullOrEmpty (name))
        {
            throw new System.ArgumentNullException (nameof (name));
        }

        // ReSharper disable once InvertIf
        if (name.All
		    (x => (x is >= 'a' and <= 'z') ||
		         (x is >= '0' and <= '9') ||
		         (x == '-')))
        {
	        this.name = name;
        }
        else
        {
	        // Any character outside the allowed set, for example the uppercase B in "Billing", is
	        // rejected with this exception.
	        throw new System.FormatException ();
        }
    }


    public string Name
    {
        get => this.name ?? "<null>";
    }

    public bool IsEmpty()
    {
	    return this.name == null;
    }


	public bool Equals(BusTopic other)
    {
		return other.name == this.name;
    }

	public override bool Equals(object? obj)
    {
		return obj is BusTopic other
			&& this.Equals (other);
    }

    public override int GetHashCode()
    {
        if (this.IsEmpty ())
        {
	        // All empty topics share the hash 0, which matches Equals because their null names
	        // compare equal.
	        return 0;
        }
        else
        {
            return System.HashCode.Combine (this.name);
        }
    }

    public override string ToString()
    {
        return this.Name;
    }

    public static BusTopic Parse(string s)
    {
	    if (s == "<null>")
	    {
		    return default;
	    }
	    else
	    {
		    return new BusTopic (s);

	    }
    }

    public static bool TryParse(string s, out BusTopic busTopic)
    {
	    // Catches only the two validation exceptions that the constructor throws. Parse(null)
	    // reaches the constructor and throws ArgumentNullException, so TryParse returns false with
	    // Empty.
	    try
	    {
		    busTopic = BusTopic.Parse (s);
		    return true;
	    }
	    catch (System.Exception e)
	    when (e is System.ArgumentNullException or System.FormatException)
	    {
		    busTopic = BusTopic.Empty;
		    return false;
	    }
    }

	public static bool operator == (BusTopic a, BusTopic b)
    {
		return a.Equals (b);
    }

	public static bool operator != (BusTopic a, BusTopic b)
    {
		return ! (a == b);
    }
    
    //	Commonly used topics

    public static readonly BusTopic				Empty;

    private readonly string?					name;
}
