/*
 * Registers, through the Factory base constructor, converters pairing IPayBank, IPayAddress,
 * IEbicsServer and IEBankingPlatform with concrete classes, the interface types used by
 * PayResponse's bank, branch, server and platform properties.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Pay.Factories;

namespace Quanotra.Banking.Model.Implementation.Pay.Factories
{
	internal sealed class PayResponseFactory : Factory<IPayResponse, PayResponse>, IPayResponseFactory, IJsonSerializable<IPayResponse>
	{
		public PayResponseFactory() : base(
			new InterfaceConverter<IPayBank, PayBank>(),
			new InterfaceConverter<IPayAddress, PayAddress>(),
			new InterfaceConverter<IEbicsServer, Account.EbicsServer>(),
			new InterfaceConverter<IEBankingPlatform, Account.EBankingPlatform>()
		)
		{
		}
	}
}
