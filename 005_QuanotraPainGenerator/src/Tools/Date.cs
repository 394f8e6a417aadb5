namespace Quanotra.Pain.Generator.Tools
{
    using System;

    /// <summary>
    /// Date (and time) written by TextFormater as an ISO date or date-time.
    /// </summary>
    public sealed class Date
    {
        public Date(DateTime value)
        {
            this.value = value;
        }

        public DateTime Value
        {
            get
            {
                return this.value;
            }
        }

        private readonly DateTime value;
    }
}
