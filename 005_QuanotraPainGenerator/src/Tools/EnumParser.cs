/*
 * Turns code strings into enum values: a prefix test for the message type and exact switches for
 * the group and payment statuses.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using Quanotra.Pain.Generator.PaymentStatusReport;

    /// <summary>
    /// Reads the status codes of a pain.002 report. An absent or unknown code gives null.
    /// </summary>
    public static class EnumParser
    {
        /// <summary>
        /// Null, or any text not starting with pain.001.001.03, gives Unknown; a longer name with
        /// that prefix still matches.
        /// </summary>
        public static MessageType ParseMessageType(string value)
        {
            return value != null && value.StartsWith("pain.001.001.03") ? MessageType.Pain0010103 : MessageType.Unknown;
        }

        public static MessageStatus? ParseMessageStatus(string value)
        {
            // Both enums list the same codes in the same order.
            return (MessageStatus?) EnumParser.ParseGroupStatus(value);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "accp" or a padded "ACCP " returns null.
        /// </summary>
        public static GroupStatus? ParseGroupStatus(string value)
        {
            switch (value)
            {
                case "ACCP": return GroupStatus.AcceptedCustomerProfile;
                case "ACTC": return GroupStatus.AcceptedTechnicalValidation;
                case "ACWC": return GroupStatus.AcceptedWithChanges;
                case "PART": return GroupStatus.PartiallyAccepted;
                case "RJCT": return GroupStatus.Rejected;
                default: return null;
            }
        }

        /// <summary>
        /// Only ACWC and RJCT are known at payment level. ACCP, ACTC and PART, which are accepted
        /// at group level, return null here.
        /// </summary>
        public static PaymentStatus? ParsePaymentStatus(string value)
        {
            switch (value)
            {
                case "ACWC": return PaymentStatus.AcceptedWithChanges;
                case "RJCT": return PaymentStatus.Rejected;
                default: return null;
            }
        }
    }
}
