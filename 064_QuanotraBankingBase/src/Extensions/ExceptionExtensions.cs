/*
 * Inspects and formats exception chains: it searches nested inner and aggregated exceptions for a
 * condition, matches IO error codes, and joins the messages of an inner-exception chain.
 * GetFullMessage walks the chain with GetAllExceptions and renders each link with GetExtMessage,
 * which appends the HResult for IO and access-related types.
 */
using Quanotra.Banking.Base.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Base.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Searches depth-first. A null or BankingException branch counts as no match even if the
        /// condition would hold. An AggregateException checks each of its inner exceptions, and any
        /// other exception continues with its single InnerException until null ends the chain.
        /// </summary>
        public static bool IsExceptionWithCondition(this Exception ex, Func<Exception, bool> condition)
        {
            if ((ex is null) || (ex is BankingException))
            {
                return false;
            }
            if (condition(ex))
            {
                return true;
            }
            if (ex is AggregateException aex)
            {
                return aex.InnerExceptions.Where(_ex => _ex.IsExceptionWithCondition(condition)).Any();
            }
            return ex.InnerException.IsExceptionWithCondition(condition);
        }

        /// <summary>
        /// The unchecked cast lets error codes above int.MaxValue match the negative HResult values
        /// they wrap to.
        /// </summary>
        public static bool IsWindowsIOErrorCode(this Exception ex, uint errorCode)
            => (ex is System.IO.IOException) && (ex.HResult == (int)errorCode);

        public static string GetFullMessage(this Exception ex)
            => ex.GetAllExceptions().Select(e => e.GetExtMessage()).Aggregate((m1, m2) => m1 + Environment.NewLine + m2);

        public static string GetExtMessage(this Exception e)
        {
            switch (e)
            {
                case System.IO.IOException e1: return string.Format(CultureInfo.InvariantCulture, "{0} (HResult: {1})", e1.Message, e1.HResult);
                case UnauthorizedAccessException e1: return string.Format(CultureInfo.InvariantCulture, "{0} (HResult: {1})", e1.Message, e1.HResult);
                case NotSupportedException e1: return string.Format(CultureInfo.InvariantCulture, "{0} (HResult: {1})", e1.Message, e1.HResult);
                case System.Security.SecurityException e1: return string.Format(CultureInfo.InvariantCulture, "{0} (HResult: {1})", e1.Message, e1.HResult);
            }
            return e.Message;
        }

        /// <summary>
        /// Follows InnerException only, so an AggregateException contributes just its first inner
        /// exception's chain.
        /// </summary>
        private static IEnumerable<Exception> GetAllExceptions(this Exception ex)
        {
            var allExceptions = new List<Exception> { ex };
            var cex = ex;
            while (cex.InnerException is not null)
            {
                cex = cex.InnerException;
                allExceptions.Add(cex);
            }
            return allExceptions;
        }
    }
}
