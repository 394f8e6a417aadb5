/*
 * Picks issuer identifications to dispose: every issuer idle for at least MaxLifetime, plus the
 * one with the oldest last command time when there are more than MaxIssuers (50), with duplicates
 * removed. MaxLifetime is built once in the static constructor from three environment variables
 * for hours, minutes and seconds. Unset, blank or unparsable values fall back to 0 h, 0 m and 25
 * s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Issuers.Extensions
{
	internal static class LifetimeExtensions
	{
		private static readonly int MaxIssuers = 50;
		private static readonly TimeSpan MaxLifetime;

		public static IEnumerable<string> GetToBeDisposed(this IEnumerable<Issuer> issuers)
		{
			return GetUnusedIssuers(issuers)
				.Concat(GetOldestIssuer(issuers))
				.Distinct()
				.ToList();
		}

		private static IEnumerable<string> GetOldestIssuer(IEnumerable<Issuer> issuers)
		{
			if(issuers.Count() > MaxIssuers)
			{
				yield return issuers.OrderBy(issuer => issuer.LastCommandTime).ElementAt(0).Identification;
			}
		}

		private static IEnumerable<string> GetUnusedIssuers(IEnumerable<Issuer> issuers)
		{
			// Example: with the default 25 s, an issuer whose last command was 30 s ago, by local
			// time, is selected.
			return issuers
				.Where(issuer => DateTime.Now.Subtract(issuer.LastCommandTime).CompareTo(MaxLifetime) >= 0)
				.Select(issuer => issuer.Identification);
		}

		private static int? GetLifetimeVariable(string variable)
		{
			try
			{
				var value = Environment.GetEnvironmentVariable(variable);
				return string.IsNullOrWhiteSpace(value) ? default(int?) : int.Parse(value);
			}
			catch (Exception exception)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(exception, "Cannot read {0} variable", variable);
				return default(int?);
			}
		}

		static LifetimeExtensions()
		{
			var hours = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_H") ?? 0;
			var minutes = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_M") ?? 0;
			var seconds = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_S") ?? 25;

			MaxLifetime = new TimeSpan(hours, minutes, seconds);
		}
	}
}
