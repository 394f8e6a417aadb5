/*
 * Reads and creates transmission contracts. The converter given to the base factory reads the
 * JSON's "Type" field and deserializes the object as the matching concrete contract class. The
 * Create methods build EFinance, EBICS and CLX contracts straight from their arguments.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    /// <summary>
    /// Creates transmission contracts. The "Type" field of the JSON chooses the concrete contract.
    /// New contracts start active and with no stored password.
    /// </summary>
    internal class TransmissionContractFactory : Factory<ITransmissionContract, TransmissionContract>, ITransmissionContractFactory
    {
        public TransmissionContractFactory()
            : base(
                  new LambdaConverter<TransmissionContract>((JObject jo, JsonSerializer serializer) =>
                  {
                      // The type text is turned into ContractType first; ToObject then binds the
                      // remaining fields with the caller's serializer, so converters set on that
                      // serializer also apply to nested values.
                      var type = ((string)jo["Type"]).ToEnum<ContractType>();

                      switch (type)
                      {
                          case ContractType.PostFinanceEFinance:
                              // Each case maps one enum value to one class, and the two
                              // PostFinance kinds each have their own class.
                              return jo.ToObject<PostFinanceEFinanceContract>(serializer);

                          case ContractType.PostFinanceMobileId:
                              return jo.ToObject<PostFinanceMobileIdContract>(serializer);

                          case ContractType.EFinance:
                              return jo.ToObject<EFinanceContract>(serializer);

                          case ContractType.Ebics:
                              return jo.ToObject<EbicsContract>(serializer);

                          case ContractType.Clx:
                              return jo.ToObject<ClxContract>(serializer);

                          // Any ContractType value without a case above ends here, and the value
                          // is formatted with the invariant culture for the message.
                          default:
                              throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Contract type {0} not supported", type));
                      }
                  })
              )
        {
        }

        public IEFinanceContract CreateEFinance(Guid identification, Guid bankId, string title, EFinanceLoginMethod loginMethod, string eFinanceNumber, string userId)
        {
            // The two arguments after the title are always null and false here, and the same holds
            // in the EBICS and CLX methods below.
            return new EFinanceContract(identification, bankId, title, null, false, loginMethod, eFinanceNumber, userId);
        }

        public IEbicsContract CreateEbics(Guid identification, Guid bankId, string title, Guid ebicsId, PlatformType platform, bool? useBankSigningService)
        {
            // useBankSigningService stays nullable, so a contract can leave that choice unset.
            return new EbicsContract(identification, bankId, title, null, false, ebicsId, platform, useBankSigningService);
        }

        public IClxContract CreateClx(Guid identification, Guid bankId, string title, string contractNumber, Guid accessId, PlatformType platform)
        {
            // The contract number is text while the access id is a Guid, matching the order of the
            // constructor's parameters.
            return new ClxContract(identification, bankId, title, null, false, contractNumber, accessId, platform);
        }
    }
}
