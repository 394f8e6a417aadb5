/*
 * Carries one employee's identifier and key, plus separate URLs for the employee and the manager.
 */
namespace SecureFormsClient.Model
{
    /// <summary>
    /// Access DtO
    /// </summary>
    public class EmployeeAccessData
    {
        public string EmployeeId { get; set; }
        public string EmployeeKey { get; set; }
        public string EmployeeUrl { get; set; }
        public string ManagerUrl { get; set; }
    }
}
