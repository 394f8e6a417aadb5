/*
 * Holds the payroll data as an array of employees, each with its fields.
 */
namespace SecureFormsClient.Model
{
    public class CresusSalaireDataModel
    {
        public Employee[] employees { get; set; }
    }
}
