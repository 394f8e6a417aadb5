/*
 * Holds a form field with PascalCase names, comparable to Field. Labels and possible values are
 * grouped into WebFormLabels and WebFormSelection objects, and HasChanged parallels is_modified.
 */
namespace SecureFormsClient.Model
{
    public class WebFormField
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public string InfoFr { get; set; }
        public string InfoDe { get; set; }
        public WebFormLabels Labels { get; set; }
        public WebFormSelection PossibleValues { get; set; }
        public bool HasChanged { get; set; }
        public bool HasComment { get; set; }
        public string EmployeeComment { get; set; }
        public string ManagerComment { get; set; }
    }
}
