/*
 * For each order id in the command, reads the order's stored raw payment file, wraps its content
 * in a new file named as a copy, and dispatches it as an OrderFileEvent with the order's title,
 * bank institution name and account title. Account and bank are looked up only when their ids have
 * values, and missing ones become empty strings in the event.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.CustomTypes;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class GenerateOrdersCopiesCommandRunner : CommandRunner<GenerateOrdersCopiesCommand>
	{
		public override void Run()
		{
			GenerateOrdersCopies();
		}

		private void GenerateOrdersCopies()
		{
			var rawPaymentFileEngine = EngineProvider.Get<IRawPaymentFileEngine>();
			var bankAccountEngine = EngineProvider.Get<IBankAccountEngine>();
			var bankEngine = EngineProvider.Get<IBankEngine>();
			var orderEngine = EngineProvider.Get<IOrderEngine>();
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();

			foreach (var orderId in this.Command.OrdersIds)
			{
				var file = rawPaymentFileEngine.GetRawFile(this.Command.UserConfig, orderId);
				var orderInfo = orderEngine.GetOrderInfo(this.Command.UserConfig, orderId);
				var account = orderInfo.IbanAccountId.HasValue
					? bankAccountEngine.GetAccount(this.Command.UserConfig, orderInfo.IbanAccountId.Value)
					: null;
				// The bank lookup needs an account whose BankId has a value; otherwise bank stays
				// null.
				var bank = account?.BankId != null ? bankEngine.GetBank(this.Command.UserConfig, account.BankId.Value) : null;

				// Example: title "Rent" with IsDta true gives "Rent.dta.copy"; false or null gives
				// "Rent.pain.001.xml.copy".
				var filename = string.Format(CultureInfo.InvariantCulture, "{0}{1}.copy", orderInfo.Title, orderInfo.IsDta is true ? ".dta" : ".pain.001.xml");

				var newFile = fileFactory.Create(filename, file.Content);

				DispatchEvent(new OrderFileEvent(orderInfo.OrderId, orderInfo.Title, bank?.Institution?.Name ?? "", account?.Title ?? "", newFile));
			}
		}
	}
}
