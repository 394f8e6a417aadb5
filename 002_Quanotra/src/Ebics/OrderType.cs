/*
 * Represents an order type as a value object around its code text, with predefined static
 * instances for the built-in codes. Instances compare by text through Equals, the == and !=
 * operators and a matching hash code, so they can serve as dictionary keys. FromCode validates and
 * uppercases external codes before wrapping them.
 */
namespace Quanotra.Ebics
{
  using Quanotra.Ebics.Exceptions;
  using System;

  /// <summary>
  /// Order type abstraction. Just here to support the user extending ebics procotol
  /// </summary>
  public class OrderType : IEquatable<OrderType>
  {
    public OrderType(string value)
    {
      // Null, empty or whitespace-only text is rejected with ArgumentNullException; any other text
      // is kept as given, without a change of case.
      if (string.IsNullOrWhiteSpace(value))
      {
        throw new ArgumentNullException("Value");
      }
      else
      {
        this.Value = value;
      }
    }

    public static bool operator ==(OrderType a, OrderType b)
    {
      // Two nulls are equal and a null never equals an instance, so Equals is never called on a
      // null left side.
      if (ReferenceEquals(a, null))
      {
        return ReferenceEquals(b, null);
      }
      return a.Equals(b);
    }

    public static bool operator !=(OrderType a, OrderType b)
    {
      return !(a == b);
    }

    /// <summary>
    /// Predefined codes, all uppercase, so each compares equal to the instance FromCode returns for
    /// the same code.
    /// </summary>
    public static OrderType HIA = new OrderType("HIA");
    public static OrderType INI = new OrderType("INI");
    public static OrderType HPB = new OrderType("HPB");
    public static OrderType XKD = new OrderType("XKD");
    public static OrderType FUL = new OrderType("FUL");
    public static OrderType FDL = new OrderType("FDL");
    public static OrderType SPR = new OrderType("SPR");
    public static OrderType HAA = new OrderType("HAA");
    public static OrderType HKD = new OrderType("HKD");
    public static OrderType XE2 = new OrderType("XE2");
    public static OrderType XE3 = new OrderType("XE3");
    public static OrderType XE4 = new OrderType("XE4");
    public static OrderType XT1 = new OrderType("XT1");
    public static OrderType XTD = new OrderType("XTD");
    public static OrderType C53 = new OrderType("C53");
    public static OrderType C54 = new OrderType("C54");
    public static OrderType Z01 = new OrderType("Z01");
    public static OrderType Z52 = new OrderType("Z52");
    public static OrderType Z53 = new OrderType("Z53");
    public static OrderType ZS2 = new OrderType("ZS2");
    public static OrderType ZS4 = new OrderType("ZS4");
    public static OrderType Z54 = new OrderType("Z54");
    public static OrderType ZK5 = new OrderType("ZK5");
    public static OrderType ZDF = new OrderType("ZDF");
    public static OrderType ZZ3 = new OrderType("ZZ3");
    public static OrderType ZZ4 = new OrderType("ZZ4");
    public static OrderType ZZ9 = new OrderType("ZZ9");
    public static OrderType ZZF = new OrderType("ZZF");
    public static OrderType STA = new OrderType("STA");
    public static OrderType VTK = new OrderType("VTK");
    public static OrderType XL5 = new OrderType("XL5");
    public static OrderType XL6 = new OrderType("XL6");

    private string Value { get; }

    public bool Equals(OrderType other)
    {
      // Compares the stored text with the other instance's ToString result, which is uppercased;
      // FromCode and the predefined fields already hold uppercase text.
      return !ReferenceEquals(other, null) && this.Value.ToString().Equals(other.ToString());
    }

    public override bool Equals(object other)
    {
      // Null and objects of other types give false.
      return other is OrderType && Equals(other as OrderType);
    }

    public override int GetHashCode()
    {
      return this.Value.GetHashCode();
    }

    public static OrderType FromCode(string code)
    {
      if (string.IsNullOrEmpty(code))
      {
        throw new ArgumentNullException(nameof(code));
      }

      // Exactly three characters are required; a three-space code passes this check but is then
      // rejected by the constructor.
      if (code.Length != 3)
      {
        throw new FormatException("Invalid order type code: " + code);
      }

      // Uppercasing makes "fdl" and "FDL" give the same order type, equal to OrderType.FDL.
      return new OrderType(code.ToUpperInvariant());
    }

    public override string ToString()
    {
      return Value.ToUpperInvariant();
    }
  }
}
