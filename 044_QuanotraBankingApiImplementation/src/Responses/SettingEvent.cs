using Quanotra.Banking.Api.Responses;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class SettingEvent : Event
    {
        /// <summary>
        /// Wraps a single setting value in a Setting event.
        /// </summary>
        public SettingEvent(string value) : base(EventType.Setting)
        {
            Value = value;
        }
        /// <summary>
        /// Gets the setting value.
        /// </summary>
        /// <value>The setting value.</value>
        public string Value { get; }
    }
}
