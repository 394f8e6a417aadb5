using System.Reflection;
using Quanotra.Bus.Schemas;

namespace Quanotra.Bus;

/// <summary>
/// Wraps an optional System.Type, where null means the wildcard that matches any type and is
/// rendered as "*". Resolve&lt;T&gt; returns a value cached once per T through a static generic
/// class, and Resolve(Type) builds a new value each call. Equality compares the wrapped Type
/// objects, so a cached value and a freshly resolved one for the same type are equal.
/// GetCleanTypeName turns a type into a short display name.
/// </summary>
public struct BusMessageType : System.IEquatable<BusMessageType>
{
	private BusMessageType(System.Type? systemType)
	{
		this.SystemType = systemType;
	}

	public System.Type?					SystemType { get; }

	public bool							IsWildcard => this.SystemType is null;

	public bool							IsAssignableFrom(System.Type other)
	{
		if (this.SystemType is null)
		{
			return true;
		}

		// A concrete type matches itself, its subclasses and the implementers of an interface,
		// just as System.Type.IsAssignableFrom decides.
		return this.SystemType.IsAssignableFrom (other);
	}

	public string?						GetSubject()
	{
		// Returns null for a concrete type that lacks SchemaSubjectAttribute, and "*" only for the
		// wildcard.
		return this.SystemType is { } type
			? type
				.GetCustomAttribute<SchemaSubjectAttribute> ()?
				.Subject
			: "*";
	}

	public string						GetFullName()
	{
		return this.SystemType?.FullName
		       ?? "*";
	}
	
	public string						GetNamespace()
	{
		return this.SystemType?.Namespace
		       ?? "*";
	}
	
	public string						GetCleanTypeName()
	{
		return this.SystemType is not null
			? BusMessageType.GetCleanTypeName (this.SystemType)
			: "*";
	}


	/// <summary>
	/// The default struct has a null SystemType, which is exactly the wildcard.
	/// </summary>
	public static BusMessageType		Wildcard => default (BusMessageType);
   
    public static BusMessageType		Resolve<T>() => BusMessageTypeCache<T>.Instance;

    public static BusMessageType		Resolve(System.Type type)
    {
	    return new BusMessageType (type);
    }


    //	IEquatable

    public bool Equals(BusMessageType other)
    {
	    return this.SystemType == other.SystemType;
    }

    public override bool Equals(object? obj)
    {
	    return obj is BusMessageType other
	           && this.Equals (other);
    }

    public override int GetHashCode()
    {
	    return System.HashCode.Combine (this.SystemType);
    }


    //	Operator implementations

    public static bool operator == (BusMessageType a, BusMessageType b)
    {
	    return a.Equals (b);
    }

    public static bool operator != (BusMessageType a, BusMessageType b)
    {
	    return !a.Equals (b);
    }

    public static string GetCleanTypeName(System.Type type)
    {
	    if (type is null)
	    {
		    throw new System.ArgumentNullException (nameof (type));
	    }

	    var fullName = type.FullName
	                   ?? throw new System.InvalidOperationException ("Type has no name");

	    // The cut at '[' must come first: generic arguments contain assembly-qualified names full
	    // of periods, and these would mislead the LastIndexOf('.') below.
	    var genericsIndex = fullName.IndexOf ('[', 1); // skip generated type name

	    if (genericsIndex > 0)
	    {
		    fullName = fullName[..genericsIndex];
	    }

	    // Only nested types keep their outer type. For example, "Ns.Outer+Inner`1[[...]]" is first
	    // cut to "Ns.Outer+Inner`1" and then becomes "Outer.Inner`1", whereas a plain
	    // "Ns.List`1[[...]]" falls to the else branch and returns Name, "List`1".
	    if (fullName.Contains ('+', System.StringComparison.Ordinal))
	    {
		    var periodsIndex = fullName.LastIndexOf ('.');
		    if (periodsIndex > 0)
		    {
			    fullName = fullName[(periodsIndex + 1)..];
		    }

		    // keep + reference to inner type for known types :)

		    fullName = fullName.Replace ('+', '.');
	    }
	    else
	    {
		    return type.Name;
	    }

	    return fullName;
    }
}

public static class BusMessageTypeCache<T>
{
	/// <summary>
	/// Computed once per T by the static initializer, so Resolve&lt;T&gt;() reflects on T only a
	/// single time.
	/// </summary>
	public static readonly BusMessageType Instance = BusMessageType.Resolve (typeof (T));
}
