using System;

#nullable enable

namespace Quanotra.Net.Utilities;

/// <summary>
/// Describes how an island should be persisted. Typically applied in the case of
/// temporary islands to control their expiration.
/// </summary>
/// <summary>
/// Captures the persistence configuration for island storage. Immutable value type that
/// stores expiration information allowing callers to decide whether an island should
/// live forever or expire at a specific Unix timestamp.
/// </summary>
public struct IslandPersistence : IEquatable<IslandPersistence>
{
    /// <summary>
    /// Initializes a new persistence definition with the provided expiration rule.
    /// </summary>
    /// <param name="expiration">The expiration policy.</param>
    /// <param name="expirationTime">The Unix timestamp marking the expiration limit.</param>
    /// <exception cref="ArgumentException">
    /// Thrown when the expiration time is invalid for the selected policy.
    /// </exception>
    public IslandPersistence(Expiration expiration, UnixSeconds expirationTime)
    {
        // A Never policy must carry an empty timestamp, so CanExpire stays false for it.
        if (expiration == Expiration.Never && !expirationTime.IsEmpty())
        {
            throw new ArgumentException(
                "Invalid expiration time provided for infinite persistence.",
                nameof(expirationTime)
            );
        }

        // Every other policy needs a real timestamp; otherwise CanExpire would report false and
        // the island would never expire.
        if (expiration != Expiration.Never && expirationTime.IsEmpty())
        {
            throw new ArgumentException(
                "No expiration time provided for finite persistence.",
                nameof(expirationTime)
            );
        }

        this.Expiration = expiration;
        this.ExpirationTime = expirationTime;
    }

    /// <summary>
    /// Gets the expiration policy defining whether the island expires automatically.
    /// </summary>
    public Expiration Expiration { get; }

    /// <summary>
    /// Gets the Unix timestamp when the island becomes eligible for expiration.
    /// </summary>
    public UnixSeconds ExpirationTime { get; }

    /// <summary>
    /// Determines whether the persistence definition allows expiration.
    /// </summary>
    /// <returns><see langword="true"/> when expiration can occur; otherwise, <see langword="false"/>.</returns>
    public bool CanExpire() => !this.ExpirationTime.IsEmpty();

    /// <summary>
    /// Evaluates whether the island is expired at the provided timestamp.
    /// </summary>
    /// <param name="time">The Unix timestamp to test against.</param>
    /// <returns><see langword="true"/> if <paramref name="time"/> is beyond the expiration limit; otherwise, <see langword="false"/>.</returns>
    public bool HasExpired(UnixSeconds time)
    {
        // Expiry is inclusive: at time equal to ExpirationTime the island already counts as
        // expired, and a persistence that cannot expire never does.
        return this.CanExpire() && time >= this.ExpirationTime;
    }

    /// <summary>
    /// Evaluates expiration using the current time supplied by a <see cref="IUnixClock"/>.
    /// </summary>
    /// <param name="clock">The clock providing the current Unix timestamp.</param>
    /// <returns><see langword="true"/> if the clock-provided time has passed the expiration; otherwise, <see langword="false"/>.</returns>
    public bool HasExpired(IUnixClock clock)
    {
        if (clock == null)
        {
            throw new ArgumentNullException(nameof(clock));
        }

        // Reads the clock once, so both checks compare against the same instant.
        return this.HasExpired(clock.Now);
    }

    /// <summary>
    /// Determines whether this persistence definition is equivalent to another one.
    /// </summary>
    /// <param name="other">The persistence structure to compare against.</param>
    /// <returns><see langword="true"/> if both structures define identical expiration rules; otherwise, <see langword="false"/>.</returns>
    public bool Equals(IslandPersistence other)
    {
        // Both fields are compared, while the hash below uses only ExpirationTime; equal values
        // still hash alike, so the pair stays consistent.
        return this.Expiration == other.Expiration
            && this.ExpirationTime == other.ExpirationTime;
    }

    /// <summary>
    /// Determines whether the object is an equivalent <see cref="IslandPersistence"/> instance.
    /// </summary>
    /// <param name="obj">The object to inspect.</param>
    /// <returns><see langword="true"/> when <paramref name="obj"/> is an identical structure; otherwise, <see langword="false"/>.</returns>
    public override bool Equals(object? obj)
    {
        return obj is IslandPersistence other && this.Equals(other);
    }

    /// <summary>
    /// Generates a hash code that can be used in hashing algorithms and data structures.
    /// </summary>
    /// <returns>The hash code for the current object.</returns>
    public override int GetHashCode()
    {
        // Hashing ExpirationTime alone is enough, because two values that are equal always share
        // their timestamp.
        return this.ExpirationTime.GetHashCode();
    }

    /// <summary>
    /// Compares two persistence definitions for equality.
    /// </summary>
    /// <param name="a">The first definition.</param>
    /// <param name="b">The second definition.</param>
    /// <returns><see langword="true"/> if both instances describe the same persistence rule; otherwise, <see langword="false"/>.</returns>
    public static bool operator ==(IslandPersistence a, IslandPersistence b) => a.Equals(b);

    /// <summary>
    /// Compares two persistence definitions for inequality.
    /// </summary>
    /// <param name="a">The first definition.</param>
    /// <param name="b">The second definition.</param>
    /// <returns><see langword="true"/> if the instances describe different persistence rules; otherwise, <see langword="false"/>.</returns>
    public static bool operator !=(IslandPersistence a, IslandPersistence b) =>
        !a.Equals(b);

    /// <summary>
    /// Creates a persistence definition given the selected expiration policy, optionally
    /// anchoring the expiration timestamp on a provided clock.
    /// </summary>
    /// <param name="expiration">Controls whether and how the island expires.</param>
    /// <param name="clock">Optional clock used to resolve the expiration timestamp.</param>
    /// <returns>A new <see cref="IslandPersistence"/> instance.</returns>
    public static IslandPersistence New(
        Expiration expiration,
        IUnixClock? clock = null
    )
    {
        // ToSeconds must give an empty timestamp for Never and a set one otherwise, or the
        // constructor throws ArgumentException.
        return new IslandPersistence(expiration, expiration.ToSeconds(clock));
    }
}
