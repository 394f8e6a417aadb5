using System.Collections.Generic;

namespace SecureFormsClient.Model
{
    /// <summary>
    /// Read-side shape of one employee, with link and parsed fields.
    /// </summary>
    public class WebFormEmployee
    {
        public string Id { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// A string, not a bool, so the text is kept as sent.
        /// </summary>
        public string isUpToDate { get; set; }
        // this is similar to field in JsonFormData
        public IEnumerable<WebFormField> fields { get; set; }

    }
}
