namespace SecureFormsClient.Model
{
    /// <summary>
    /// The choices of a field, one text per language as Field sends them.
    /// </summary>
    public class WebFormSelection
    {
        public WebFormSelection()
        {
        }

        public WebFormSelection(string fr, string de)
        {
            this.Fr = fr;
            this.De = de;
        }

        public string Fr { get; set; }
        public string De { get; set; }
    }
}
