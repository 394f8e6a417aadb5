using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The ITransmissionContractFactory interface
    /// </summary>
    public interface ITransmissionContractFactory : IJsonSerializable<ITransmissionContract>
    {
        /// <summary>
        /// Create a new IEFinanceContract instance
        /// </summary>
        /// <param name="identification">The unique identifier</param>
        /// <param name="bankId">The bank identification</param>
        /// <param name="title">The contract title</param>
        /// <param name="loginMethod">The E-Finance login method</param>
        /// <param name="eFinanceNumber">The E-Finance customer number</param>
        /// <param name="userId">The user identification</param>
        /// <returns>An instance of IEFinanceContract</returns>
        IEFinanceContract CreateEFinance(Guid identification, Guid bankId, string title, EFinanceLoginMethod loginMethod, string eFinanceNumber, string userId);

        /// <summary>
        /// Create a new IEbicsContract instance
        /// </summary>
        /// <param name="identification">The unique identifier</param>
        /// <param name="bankId">The bank identification</param>
        /// <param name="title">The contract title</param>
        /// <param name="ebicsId">The selected EBICS server</param>
        /// <param name="platform">The platform type</param>
        /// <param name="useBankSigningService">Indicates if the bank signs the uploaded files</param>
        /// <returns>An instance of IEbicsContract</returns>
        IEbicsContract CreateEbics(Guid identification, Guid bankId, string title, Guid ebicsId, PlatformType platform, bool? useBankSigningService);

        /// <summary>
        /// Create a new IClxContract instance
        /// </summary>
        /// <param name="identification">The unique identifier</param>
        /// <param name="bankId">The bank identification</param>
        /// <param name="title">The contract title</param>
        /// <param name="contractNumber">The CLX contract number</param>
        /// <param name="accessId">The selected server</param>
        /// <param name="platform">The platform type</param>
        /// <returns>An instance of IClxContract</returns>
        IClxContract CreateClx(Guid identification, Guid bankId, string title, string contractNumber, Guid accessId, PlatformType platform);
    }
}
