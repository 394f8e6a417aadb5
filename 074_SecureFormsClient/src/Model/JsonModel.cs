/*
 * Describes a form as a flat array of Field entries. Each field holds its value and de and fr
 * variants of labels, info text and selection values. Flags mark modified, commented or list
 * fields, and manager and employee comments sit alongside.
 */
namespace SecureFormsClient.Model
{
    /// <summary>
    /// this class represents JSON data formatted like SFP expects it
    /// </summary>
    public class JsonFormData
    {
        public Field[] fields { get; set; }
    }

    public class Field
    {
        public string id { get; set; }
        public bool is_modified { get; set; }
        public Labels labels  { get; set; }
        /// <summary>
        /// Selection values are held as single strings per language, not as arrays.
        /// </summary>
        public string selection_values_de { get; set; }
        public string selection_values_fr { get; set; }
        public string value { get; set; }
        public string info_fr { get; set; }
        public string info_de { get; set; }
        public string list_text_fr_value { get; set; }
        public string manager_comment { get; set; }
        public string employee_comment { get; set; }
        /// <summary>
        /// This is a flag stored apart from the two comment strings.
        /// </summary>
        public bool has_comment { get; set; }
        public bool is_list { get; set; }
    }

    public class Labels
    {
        public string de { get; set; }
        public string fr { get; set; }
    }
}
