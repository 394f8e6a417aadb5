using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IBvrReferenceFormatFactory interface
    /// </summary>
    public interface IBvrReferenceFormatFactory : IJsonSerializable<IBvrReferenceFormat>
    {
        /// <summary>
        /// Create a new IBvrReferenceFormat instance
        /// </summary>
        /// <param name="prefix">The known three prefix numbers</param>
        /// <param name="referenceNumberSize">The reference number size</param>
        /// <param name="isCustom">Indicates if positions are derived from a custom size (true) or a default format (16, 27)</param>
        /// <param name="billPositionStart">The bill start position</param>
        /// <param name="billPositionEnd">The bill end position</param>
        /// <param name="clientPositionStart">The bill client position start</param>
        /// <param name="clientPositionEnd">The bill client position end</param>
        /// <param name="recallPosition">The recall group position</param>
        /// <returns></returns>
        IBvrReferenceFormat Create(string prefix, int referenceNumberSize, bool isCustom, int billPositionStart, int billPositionEnd, int? clientPositionStart, int? clientPositionEnd, int? recallPosition);
    }
}
