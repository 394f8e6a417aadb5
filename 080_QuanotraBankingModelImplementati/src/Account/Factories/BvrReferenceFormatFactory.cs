/*
 * Creates BvrReferenceFormat objects from a prefix, a size, a custom flag and a set of positions.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class BvrReferenceFormatFactory : Factory<IBvrReferenceFormat, BvrReferenceFormat>, IBvrReferenceFormatFactory
    {
        /// <summary>
        /// The bill positions are required, while the client range and the recall position may be
        /// null. This method checks none of the positions against referenceNumberSize or against
        /// each other. It forwards all eight values in order.
        /// </summary>
        public IBvrReferenceFormat Create(
            string prefix,
            int referenceNumberSize,
            bool isCustom,
            int billPositionStart,
            int billPositionEnd,
            int? clientPositionStart,
            int? clientPositionEnd,
            int? recallPosition)
        {
            return new BvrReferenceFormat(
                prefix,
                referenceNumberSize,
                isCustom,
                billPositionStart,
                billPositionEnd,
                clientPositionStart,
                clientPositionEnd,
                recallPosition);
        }
    }
}
