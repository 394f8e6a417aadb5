/*
 * Builds line margins for nested text output as a chain of levels. Each Indent points to the level
 * it was made from, and its margin is that level's margin plus two spaces, so
 * Zero.Increment().Increment() gives four spaces. Chains can start only at Zero, whose Decrement
 * throws; None keeps every line flat, with an empty margin and comma separators, and stepping
 * leaves it unchanged. ToString returns the margin so a level can be passed straight into
 * string.Format.
 */
namespace Quanotra
{
  using System;
  using System.Collections.Generic;

  public class Indent : IIndent
  {
    private readonly IIndent previous;

    private static readonly IIndent zero = new ZeroIndent();
    private static readonly IIndent none = new NoIndent();

    private Indent(IIndent previous)
    {
      this.previous = previous;
    }

    public static IIndent Zero
    {
      get
      {
        return zero;
      }
    }

    public static IIndent None
    {
      get
      {
        return none;
      }
    }

    public string Separator
    {
      get
      {
        return "\n";
      }
    }

    public string Margin
    {
      get
      {
        return this.previous.Margin + "  ";
      }
    }

    public IIndent Increment()
    {
      return new Indent(this);
    }

    public IIndent Decrement()
    {
      // Returns the stored parent object, so stepping back from the first level reaches Zero and
      // one step further throws.
      return this.previous;
    }

    public string Join(IEnumerable<string> values)
    {
      return string.Join(this.Separator, values);
    }

    public override string ToString()
    {
      return this.Margin;
    }

    /// <summary>
    /// Converts only from the concrete Indent type; an IIndent variable still needs ToString or
    /// Margin.
    /// </summary>
    public static implicit operator string(Indent source)
    {
      return source.Margin;
    }

    private class NoIndent : IIndent
    {
      public string Separator
      {
        get
        {
          return ", ";
        }
      }

      public string Margin
      {
        get
        {
          return string.Empty;
        }
      }

      public IIndent Increment()
      {
        return this;
      }

      public IIndent Decrement()
      {
        return this;
      }

      public string Join(IEnumerable<string> values)
      {
        return string.Join(this.Separator, values);
      }

      public override string ToString()
      {
        return this.Margin;
      }
    }

    private class ZeroIndent : IIndent
    {
      public string Separator
      {
        get
        {
          return "\n";
        }
      }

      public string Margin
      {
        get
        {
          return string.Empty;
        }
      }

      public IIndent Increment()
      {
        return new Indent(this);
      }

      public IIndent Decrement()
      {
        throw new InvalidOperationException();
      }

      public string Join(IEnumerable<string> values)
      {
        return string.Join(this.Separator, values);
      }

      public override string ToString()
      {
        return this.Margin;
      }
    }
  }
}
