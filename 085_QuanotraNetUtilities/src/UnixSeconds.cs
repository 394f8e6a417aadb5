/*
 * Stores a time as whole milliseconds since the Unix epoch in one long, so equality, ordering and
 * hashing all compare that number. Values come from DateTime, DateTimeOffset, seconds,
 * milliseconds or text, and go back out the same ways. Two JSON converters, one for
 * System.Text.Json and one for Newtonsoft, write it as a bare number of seconds with up to three
 * decimals.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Net.Utilities;

/// <summary>
/// A point in time counted from the Unix epoch (UTC), kept to the millisecond. The default value
/// is <see cref="Empty"/>; <see cref="Infinite"/> lies after every other time. In JSON it is the
/// number of seconds.
/// </summary>
[JsonConverter(typeof(UnixSecondsJsonConverter))]
[Newtonsoft.Json.JsonConverter(typeof(UnixSecondsNewtonsoftJsonConverter))]
public readonly struct UnixSeconds : IEquatable<UnixSeconds>, IComparable<UnixSeconds>
{
    /// <summary>
    /// A DateTime of unspecified kind is taken as UTC; a local one is converted through the
    /// machine's offset.
    /// </summary>
    public UnixSeconds(DateTime time)
        : this(new DateTimeOffset(time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time))
    {
    }

    public UnixSeconds(DateTimeOffset time)
    {
        // Ticks below one millisecond are dropped.
        this.milliseconds = time.ToUnixTimeMilliseconds();
    }

    private UnixSeconds(long milliseconds)
    {
        this.milliseconds = milliseconds;
    }

    /// <summary>
    /// The default value is 0 ms, the epoch itself, so IsEmpty is also true for a time that truly
    /// falls on the epoch.
    /// </summary>
    public static readonly UnixSeconds Empty;
    public static readonly UnixSeconds Infinite = new UnixSeconds(long.MaxValue);

    /// <summary>
    /// Integer division truncates toward zero: 1500 ms gives 1 and -1500 ms gives -1.
    /// </summary>
    public long Seconds => this.milliseconds / 1000;

    public long Milliseconds => this.milliseconds;

    public static UnixSeconds FromSeconds(long seconds) => new UnixSeconds(seconds * 1000);

    public static UnixSeconds FromMilliseconds(long milliseconds) => new UnixSeconds(milliseconds);

    public bool IsEmpty() => this.milliseconds == 0;

    /// <summary>
    /// For 1234567 ms this gives 1234000; Infinite is kept as is, since long.MaxValue % 1000 is 807
    /// and would otherwise be cut off. Negative values round toward zero: -1500 becomes -1000.
    /// </summary>
    public UnixSeconds StripMilliseconds() =>
        this.milliseconds == long.MaxValue ? this : new UnixSeconds(this.milliseconds - this.milliseconds % 1000);

    public DateTimeOffset ToDateTimeOffset() => DateTimeOffset.FromUnixTimeMilliseconds(this.milliseconds);

    public DateTime ToDateTime() => this.ToDateTimeOffset().UtcDateTime;

    public DateOnly ToDateOnly() => DateOnly.FromDateTime(this.ToDateTime());

    public bool Equals(UnixSeconds other) => this.milliseconds == other.milliseconds;

    public override bool Equals(object? obj) => obj is UnixSeconds other && this.Equals(other);

    public override int GetHashCode() => this.milliseconds.GetHashCode();

    public int CompareTo(UnixSeconds other) => this.milliseconds.CompareTo(other.milliseconds);

    /// <summary>
    /// Whole seconds print as an integer, e.g. 2000 ms as "2"; otherwise a decimal in the invariant
    /// culture, e.g. 1500 ms as "1.5".
    /// </summary>
    public override string ToString() =>
        this.milliseconds % 1000 == 0
            ? this.Seconds.ToString(CultureInfo.InvariantCulture)
            : (this.milliseconds / 1000.0).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The text is seconds with an optional fraction, rounded to the nearest millisecond: "2.0007"
    /// gives 2001 ms.
    /// </summary>
    public static UnixSeconds Parse(string value) =>
        new UnixSeconds((long)Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 1000));

    /// <summary>
    /// The cast truncates a span's fraction of a millisecond, so adding 1.9 ms adds 1.
    /// </summary>
    public static UnixSeconds operator +(UnixSeconds time, TimeSpan span) =>
        new UnixSeconds(time.milliseconds + (long)span.TotalMilliseconds);

    public static UnixSeconds operator -(UnixSeconds time, TimeSpan span) =>
        new UnixSeconds(time.milliseconds - (long)span.TotalMilliseconds);

    public static TimeSpan operator -(UnixSeconds a, UnixSeconds b) =>
        TimeSpan.FromMilliseconds(a.milliseconds - b.milliseconds);

    public static bool operator ==(UnixSeconds a, UnixSeconds b) => a.milliseconds == b.milliseconds;
    public static bool operator !=(UnixSeconds a, UnixSeconds b) => a.milliseconds != b.milliseconds;
    public static bool operator <(UnixSeconds a, UnixSeconds b) => a.milliseconds < b.milliseconds;
    public static bool operator >(UnixSeconds a, UnixSeconds b) => a.milliseconds > b.milliseconds;
    public static bool operator <=(UnixSeconds a, UnixSeconds b) => a.milliseconds <= b.milliseconds;
    public static bool operator >=(UnixSeconds a, UnixSeconds b) => a.milliseconds >= b.milliseconds;

    private readonly long milliseconds;
}

public sealed class UnixSecondsJsonConverter : JsonConverter<UnixSeconds>
{
    /// <summary>
    /// A string is parsed as text in seconds; a number is read as seconds and rounded to
    /// milliseconds, so 1.5 becomes 1500.
    /// </summary>
    public override UnixSeconds Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType == JsonTokenType.String
            ? UnixSeconds.Parse(reader.GetString()!)
            : UnixSeconds.FromMilliseconds((long)Math.Round(reader.GetDouble() * 1000));

    /// <summary>
    /// Written raw, so the JSON holds an unquoted number such as 1.5 rather than a string.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, UnixSeconds value, JsonSerializerOptions options) =>
        writer.WriteRawValue(value.ToString());
}

public sealed class UnixSecondsNewtonsoftJsonConverter : Newtonsoft.Json.JsonConverter<UnixSeconds>
{
    /// <summary>
    /// Whatever token the reader holds, number or string, is turned into invariant text and parsed
    /// as seconds.
    /// </summary>
    public override UnixSeconds ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, UnixSeconds existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) =>
        UnixSeconds.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture)!);

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, UnixSeconds value, Newtonsoft.Json.JsonSerializer serializer) =>
        writer.WriteRawValue(value.ToString());
}
