using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.PayNetTool
{
    /// <summary>
    ///  Keeps track of the substitution values to use when producing
    ///  the XML document used for PayNet.
    /// </summary>
    public class XmlInvoiceResolver
    {
        private readonly Dictionary<string, string> dict;

        public XmlInvoiceResolver()
        {
            this.dict = new Dictionary<string, string>();
        }

        /// <summary>
        /// An unknown keyword throws rather than inserting empty text, which keeps template and
        /// config in step.
        /// </summary>
        public string Resolve(string keyword)
        {
            if (this.dict.TryGetValue(keyword, out var result))
            {
                return result;
            }

            throw new ArgumentException($"{keyword} cannot be resolved");
        }

        public void Add(string keyword, string value)
        {
            // Each keyword may be added once; a duplicate throws ArgumentException. Null is stored
            // as "".
            this.dict.Add(keyword, value ?? "");
        }

        public void Add(string keyword, DateTime dateTime)
        {
            // The time part is dropped. For example, 31 March 2019 becomes "20190331".
            this.Add(keyword, dateTime.ToString("yyyyMMdd"));
        }

        public void Add(string keyword, decimal amount)
        {
            // Rounded to two decimals, so 7.7 becomes "7.70". The decimal separator is always a
            // period, whatever the current culture.
            this.Add(keyword, amount.ToString("0.00", CultureInfo.InvariantCulture));
        }

        public void Add(string keyword, byte[] attachment)
        {
            if (attachment == null || attachment.Length == 0)
            {
                this.Add(keyword, "");
                return;
            }

            this.Add(keyword, Convert.ToBase64String(attachment));
        }
    }
}
