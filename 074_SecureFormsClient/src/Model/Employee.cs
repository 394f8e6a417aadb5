/*
 * Groups one employee's values as an array of the shared Field type.
 */
namespace SecureFormsClient.Model
{
    public class Employee
    {
        public Field[] fields  { get; set; }
    }
}
