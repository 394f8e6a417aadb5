using System;

namespace Quanotra.Net.Utilities
{
    public static class ExpirationExtensions
    {
        /// <summary>
        /// Turns a relative expiration into an absolute time. The clock may be null only for
        /// Expiration.Never, which yields UnixSeconds.Empty.
        /// </summary>
        public static UnixSeconds ToSeconds(this Expiration expiration, IUnixClock clock)
        {
            return expiration switch
            {
                Expiration.Never => UnixSeconds.Empty,
                Expiration.Minute => clock is null ? throw new ArgumentNullException(nameof(clock)) : clock.Now + TimeSpan.FromMinutes(1),
                Expiration.Hour => clock is null ? throw new ArgumentNullException(nameof(clock)) : clock.Now + TimeSpan.FromHours(1),
                Expiration.Day => clock is null ? throw new ArgumentNullException(nameof(clock)) : clock.Now + TimeSpan.FromDays(1),
                _ => throw new NotSupportedException($"Unsupported expiration: {nameof(Expiration)}.{expiration}")
            };
        }
    }
}
