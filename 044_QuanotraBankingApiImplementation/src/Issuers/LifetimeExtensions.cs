/*
 * Holds the issuer lifetime, read once from environment variables, and uses it to arm or disarm
 * one-shot issuer timers.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.Log;
using System;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    static class LifetimeExtensions
    {
        private static readonly TimeSpan MaxLifetime;

        public static int GetMaxLifetime()
        {
            // Converts to whole milliseconds for Timer.Change, e.g. the default 25 seconds gives
            // 25000.
            return (int)LifetimeExtensions.MaxLifetime.TotalMilliseconds;
        }

        public static void Stop(this Timer timer)
        {
            try
            {
                // An infinite due time and period disable the timer without disposing it.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch(Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not stop issuer timer");
            }
        }

        public static void Start(this Timer timer)
        {
            try
            {
                // Fires once after the lifetime; the infinite period stops any repeat.
                timer.Change(LifetimeExtensions.GetMaxLifetime(), Timeout.Infinite);
            }
            catch(Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not start issuer timer");
            }
        }

        private static int? GetLifetimeVariable(string variable)
        {
            try
            {
                var value = Environment.GetEnvironmentVariable(variable);

                // An unset or blank value gives null. A non-numeric value throws, is logged, and
                // also yields null.
                return string.IsNullOrWhiteSpace(value) ? (int?) null : int.Parse(value);
            }
            catch(Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot read {0} variable", variable);
            }

            return null;
        }

        static LifetimeExtensions()
        {
            var hours = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_H");
            var minutes = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_M");
            var seconds = GetLifetimeVariable("BANKING_ISSUER_LIFETIME_S");

            // Each unset part takes its default, with seconds defaulting to 25, e.g. only M=2 set
            // gives 2 min 25 s, or 145000 ms.
            LifetimeExtensions.MaxLifetime = new TimeSpan(hours ?? 0, minutes ?? 0, seconds ?? 25);
        }
    }
}
