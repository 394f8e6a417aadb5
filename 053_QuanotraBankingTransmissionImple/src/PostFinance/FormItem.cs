/*
 * Describes one multipart form field for DataFormEncoder. Filename stays null for plain fields and
 * is set only for the part carrying the uploaded file.
 */
namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class FormItem
    {
        public FormItem(string name, string data, string filename = null)
        {
            this.Name = name;
            this.Filename = filename;
            this.Data = data;
        }

        public string Name { get; }
        public string Filename { get; }
        public string Data { get; }
    }
}
