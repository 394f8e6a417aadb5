/*
 * Turns names, addresses, accounts, dates and locales into display text, giving empty strings
 * rather than null for missing names, addresses and accounts. When a party has no name,
 * PrettifyAsPartyName takes the first line of the unstructured address and Prettify(IAddress)
 * leaves that line out, so the pair splits one block into name and address. Month names and the
 * standard locale both default to French but read the locale differently.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Format
{
  public static class PrettifyExtensions
  {
    public static string PrettifyAsPartyName(
      this string partyName,
      IAddress address)
    {
      // Only spaces and tabs are trimmed, and a non-blank name always wins over the address.
      if (!string.IsNullOrWhiteSpace(partyName))
        return partyName.Trim(' ', '\t');
      // For example, unstructured lines "Alpha" and "Road 5" give "Alpha". No name and no
      // unstructured text give an empty string.
      return !string.IsNullOrWhiteSpace(address?.Unstructured) ? address.Unstructured.SplitOnNewLine().First<string>().Trim(' ', '\t') : "";
    }

    public static string Prettify( this IAddress address, string partyName)
    {
      if (address != null)
      {
        if (!string.IsNullOrWhiteSpace(address.Unstructured))
        {
          // With no name, the first line counts as the name and is skipped unless it is the only
          // line. Lines "Alpha", "Road 5" and "1000 Town" give "Road 5\r\n1000 Town".
          if (string.IsNullOrWhiteSpace(partyName))
          {
            IEnumerable<string> source = address.Unstructured.SplitOnNewLine();
            return source.Count<string>() <= 1 ? source.First<string>().Trim(' ', '\t') : string.Join("\r\n", source.Skip<string>(1)).Trim(' ', '\t');
          }
          // With a name, the whole block is kept, line breaks included.
          return address.Unstructured.Trim(' ', '\t');
        }
        // On the structured path partyName is unused. The first group is the postal box, or else
        // street and number; the second is postcode and town, a comma, then country. Blank pieces
        // drop out and the groups are joined with a hyphen, e.g. "Road 5-1000 Town, CH", or just
        // "CH" when only a country is set.
        return string.Join("-", new List<string>()
        {
          string.IsNullOrWhiteSpace(address.PostalBox) ? string.Join(" ", new string[2]
          {
            address.StreetName?.Trim(' ', '\t'),
            address.BuildingNumber?.Trim(' ', '\t')
          }.Where<string>(item => !string.IsNullOrWhiteSpace(item))) : address.PostalBox.Trim(' ', '\t'),
          string.Join(", ", new List<string>()
          {
            string.Join(" ", new string[2]
            {
              address.Postcode?.Trim(' ', '\t'),
              address.TownName?.Trim(' ', '\t')
            }.Where<string>(item => !string.IsNullOrWhiteSpace(item))),
            address.Country?.Trim(' ', '\t')
          }.Where<string>(item => !string.IsNullOrWhiteSpace(item)))
        }.Where<string>(item => !string.IsNullOrWhiteSpace(item)).ToArray<string>());
      }
      return "";
    }

    public static string Prettify(this IAccount account)
    {
      if (account != null)
      {
        // An IBAN takes precedence over the account number and comes back in the canonical form
        // produced by the IBAN utilities from InterfaceProvider. A number is returned as it is.
        if (!string.IsNullOrWhiteSpace(account.Iban))
          return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils().Canonicalize(account.Iban);
        if (!string.IsNullOrWhiteSpace(account.Number))
          return account.Number;
      }
      return "";
    }

    public static string PrettifyMonth(this DateTime date, IUserConfig config)
    {
      // A null config or locale means "fr-ch". Only an exact "de-ch" or "fr-ch", in any case,
      // picks German or French, so "de-DE" or "fr" get English, unlike GetStandardLocale.
      switch (config?.Locale?.ToLowerInvariant() ?? "fr-ch")
      {
        case "de-ch":
          switch (date.Month)
          {
            case 1:
              return "Januar";
            case 2:
              return "Februar";
            case 3:
              return "März";
            case 4:
              return "April";
            case 5:
              return "Mai";
            case 6:
              return "Juni";
            case 7:
              return "Juli";
            case 8:
              return "August";
            case 9:
              return "September";
            case 10:
              return "Oktober";
            case 11:
              return "November";
            case 12:
              return "Dezember";
            default:
              return "";
          }
        case "fr-ch":
          switch (date.Month)
          {
            case 1:
              return "Janvier";
            case 2:
              return "Février";
            case 3:
              return "Mars";
            case 4:
              return "Avril";
            case 5:
              return "Mai";
            case 6:
              return "Juin";
            case 7:
              return "Juillet";
            case 8:
              return "Août";
            case 9:
              return "Septembre";
            case 10:
              return "Octobre";
            case 11:
              return "Novembre";
            case 12:
              return "Décembre";
            default:
              return "";
          }
        default:
          switch (date.Month)
          {
            case 1:
              return "January";
            case 2:
              return "February";
            case 3:
              return "March";
            case 4:
              return "April";
            case 5:
              return "May";
            case 6:
              return "June";
            case 7:
              return "July";
            case 8:
              return "August";
            case 9:
              return "September";
            case 10:
              return "October";
            case 11:
              return "November";
            case 12:
              return "December";
            default:
              return "";
          }
      }
    }

    public static string GetStandardLocale(this IUserConfig config)
    {
      // config itself must not be null; only a blank Locale is defaulted.
      if (string.IsNullOrWhiteSpace(config.Locale))
      {
        return "fr-CH";
      }

      // Only the text before the first hyphen counts, in any case: "DE-at" gives "de-CH", while
      // "it-CH" or "en" give "fr-CH". The result therefore always matches a
      // DefaultAccountingPlansLabels key suffix.
      switch (config.Locale.Split('-').First().ToLowerInvariant())
      {
        case "fr":
          {
            return "fr-CH";
          }

        case "de":
          {
            return "de-CH";
          }

        default:
          {
            return "fr-CH";
          }
      }
    }
  }
}
