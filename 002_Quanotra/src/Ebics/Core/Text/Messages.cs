/*
 * Looks up user-facing text by key in one of two fixed tables, chosen once from a culture; a null
 * culture falls back to the current thread culture.
 */
namespace Quanotra.Ebics.Core.Text
{
  using Quanotra.Ebics.Core.Interfaces;
  using System;
  using System.Collections.Generic;
  using System.Globalization;

  public sealed class Messages : ITextResources
  {
    public Messages(CultureInfo culture)
    {
      if (culture == null)
      {
        culture = CultureInfo.CurrentCulture;
      }

      // Any culture whose language is French, such as fr-FR or fr-CH, gets the French table; every
      // other language gets English.
      if (culture.TwoLetterISOLanguageName.ToLowerInvariant() == "fr")
      {
        this.messages = ResourcesFrCh.Messages;
      }
      else
      {
        this.messages = ResourcesEnUs.Messages;
      }
    }

    public string GetString(string key)
    {
      if (this.messages.TryGetValue(key, out string message))
      {
        return message;
      }
      else
      {
        // A missing key gives a visible placeholder instead of an exception.
        return "<No message for " + key + ">";
      }
    }

    private readonly IReadOnlyDictionary<string, string> messages;
  }
}
