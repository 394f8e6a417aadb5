/*
 * Flattens an exception chain into text: GetAllExceptions follows InnerException links from the
 * outer exception inward, and FullMessage joins their messages one per line, outermost first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SwissQRInvoice.Model
{
    public static class ExceptionExtensions
    {
        public static string FullMessage(this Exception ex)
        {
            return string.Join(
                Environment.NewLine,
                GetAllExceptions(ex).Select(e => e.Message));
        }

        private static IEnumerable<Exception> GetAllExceptions(Exception ex)
        {
            var all = new List<Exception> { ex };
            var current = ex;
            while (current.InnerException != null)
            {
                current = current.InnerException;
                all.Add(current);
            }

            return all;
        }
    }
}
