using System.IO;
using System.Linq;
using System.Text;
using SecureFormsClient.Model;
using ServiceStack;

namespace SecureFormsClient.Salaire
{
    /// <summary>
    /// Writes the fields of one employee back in the shape that Crésus Salaire sends them
    /// (JsonFormData), as UTF-16 like the employees file that Sync reads.
    /// </summary>
    public static class ResultBuilder
    {
        public static void BuildResultJson(WebFormField[] fields, FileInfo resultFile)
        {
            var data = new JsonFormData
            {
                fields = fields.Select(f => new Field
                {
                    id = f.Id,
                    value = f.Value,
                    is_modified = f.HasChanged,
                    labels = f.Labels == null ? null : new Labels { fr = f.Labels.Fr, de = f.Labels.De },
                    selection_values_fr = f.PossibleValues?.Fr,
                    selection_values_de = f.PossibleValues?.De,
                    has_comment = f.HasComment,
                    employee_comment = f.EmployeeComment,
                    manager_comment = f.ManagerComment,
                    info_fr = f.InfoFr,
                    info_de = f.InfoDe
                }).ToArray()
            };

            File.WriteAllText(resultFile.FullName, data.ToJson(), Encoding.Unicode);
        }
    }
}
