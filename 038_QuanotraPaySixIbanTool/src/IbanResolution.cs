namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// The outcome of a resolution: the entry found and how it was found.
    /// </summary>
    public class IbanResolution
    {
        public IbanResolution(IIbanEntry entry, IbanResolutionStatus status)
        {
            this.Entry = entry;
            this.Status = status;
        }

        public IIbanEntry Entry { get; }

        public IbanResolutionStatus Status { get; }
    }
}
