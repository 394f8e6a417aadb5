namespace SecureFormsClient.Model
{
    /// <summary>
    /// Read-side counterpart of Labels: the field's label in each language.
    /// </summary>
    public class WebFormLabels
    {
        public WebFormLabels()
        {
        }

        public WebFormLabels(Labels labels)
        {
            this.Fr = labels?.fr;
            this.De = labels?.de;
        }

        public string Fr { get; set; }
        public string De { get; set; }
    }
}
