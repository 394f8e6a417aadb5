/*
 * Supports Clx contracts: choosing a bank's Clx server for a platform, refusing a duplicate
 * access, finding an existing access, and keeping the refresh token in the password store in step
 * with the contract's PasswordStored flag. CheckRefreshToken reads the stored token and tries to
 * open a session from it. When that fails it removes the token and clears the flag. The
 * SaveRefreshToken overloads store the token taken from a session and set the flag. Engines come
 * from the context's provider, signer and store from InterfaceProvider, and async store and signer
 * calls are blocked on with RunSync.
 */
using System;
using System.Linq;

using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Login;
using PlatformType=Quanotra.Banking.Model.Account.PlatformType;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	/// <summary>
	/// Utility class to interact with Clx informations.
	/// </summary>
	internal class ClxHelper
	{
		#region Structors
		
		public static ClxHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ClxHelper();
				}
				return instance;
			}
		}

		private ClxHelper()
		{ }
		#endregion

		#region Public Methods
		/// <summary>
		/// Throws ArgumentException when the bank lists no available contracts, does not list Clx,
		/// or has no single server for the platform.
		/// </summary>
		public IClxServer GetBankClxServer(ProcessingContext context, Guid bankId, PlatformType platform)
		{
			var bank = context.Provider.Get<IBankEngine>().GetBank(context.Config, bankId);

			var server = ExtractClxServer(bank, platform);

			if (bank.AvailableContracts == null || !bank.AvailableContracts.Contains(ContractType.Clx) || server == null)
			{
				throw new ArgumentException($"Clx contract not available for bank with id {bankId}");
			}

			return server;
		}

		/// <summary>
		/// Returns null unless exactly one server matches the platform; for example, two servers
		/// for the same platform also give null.
		/// </summary>
		public IClxServer ExtractClxServer(IBank bank, PlatformType platform)
		{
			var clxServers = bank.ClxServers.Ensure().Where(srv => srv.PlatformType == platform);
			if (clxServers.Count() != 1)
			{
				return null;
			}

			return clxServers.First();
		}

		public void CheckClxAccessDoesNotExist(ProcessingContext context, Guid bankId, string contractNumber)
		{
			var clxEngine = context.Provider.Get<IClxEngine>();

			// ToList loads the bank's Clx contracts fully before the loop starts making engine
			// calls.
			foreach (var clxContract in context.Provider.Get<ITransmissionContractEngine>()
				.GetAllContracts(context.Config).Where(contract => contract is IClxContract 
				&& contract.BankId == bankId).Select(contract => contract as IClxContract).ToList())
			{
				IClxAccess clxAccess = null;
				
				try
				{
					// A contract whose access cannot be loaded is skipped, so it cannot count as a
					// duplicate.
					clxAccess = clxEngine.GetAccess(context.Config, clxContract.AccessId);
				}
				catch (Exception)
				{
					continue;
				}

				if (clxAccess.ContractNumber == contractNumber)
				{
					throw new ClxException("Clx access already exists", ClxException.Errors.AccessAlreadyExists);
				}
			}			
		}

		public Guid? GetExistingClxAccess(ProcessingContext context, string clientId, string contractNumber)
		{
			var guid = context.Provider.Get<IClxEngine>().GetExistingAccesses(context.Config, clientId, contractNumber).FirstOrDefault();
			// FirstOrDefault yields Guid.Empty when there is no access, and that value is turned
			// into null.
			return guid == Guid.Empty ? (Guid?) null : guid;
		}

		/// <summary>
		/// Returns null when no token is stored, and also when the stored token no longer yields a
		/// session. In that case the token is removed, and the contract is marked as having no
		/// stored password only if the removal succeeded.
		/// </summary>
		public ILoginSession CheckRefreshToken(ProcessingContext context, IClxContract contract, IClxServer server)
		{
			var clxSigner = InterfaceProvider.Provide<IClxSigner>();
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var contractId = contract.Identification.ToString();

			var passwordsService = InterfaceProvider.Provide<IPasswordsStore>();
			var previousToken = passwordsService.GetIdentity(context.Config, contractId).RunSync();

			if (string.IsNullOrWhiteSpace(previousToken))
			{
				return null;
			}

			var apiVersion = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);

			var session = clxSigner.CreateSessionFromRefreshToken(context.Config, server.Urls, server.ApiVersions, previousToken,
			                                                      server.ClientId, server.PublicClientSecret,
			                                                      server.TenantId, apiVersion, context.Token).RunSync();

			if (session is null)
			{
				context.Logger.WriteLine(context.Config, "Api::CommandProcessor - The refresh token is not valid anymore");

				if (passwordsService.RemovePassword(context.Config, contractId).RunSync())
				{
					contractEngine.ModifyContract(context.Config, contract.Identification, false);
				}
			}

			return session;
		}

		/// <summary>
		/// With avoidIfNotAlreadySaved set, a token is written only to replace a different one
		/// already stored, never as a first save. Without it, a token is written when none is
		/// stored or it differs. An identical token is never rewritten. After a successful write,
		/// the flag is set if the reloaded contract does not have it yet.
		/// </summary>
		public void SaveRefreshToken(ProcessingContext context, Guid contractId, ILoginSession session,
		                             bool avoidIfNotAlreadySaved)
		{
			var clxSigner = InterfaceProvider.Provide<IClxSigner>();
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var id = contractId.ToString();
			var newToken = clxSigner.RefreshTokenFromSession(session);

			var passwordsService = InterfaceProvider.Provide<IPasswordsStore>();
			var previousToken = passwordsService.GetIdentity(context.Config, id).RunSync();

			if ((avoidIfNotAlreadySaved && !string.IsNullOrWhiteSpace(previousToken) && newToken != previousToken) ||
			    (!avoidIfNotAlreadySaved && (string.IsNullOrWhiteSpace(previousToken) || newToken != previousToken)))
			{
				if (passwordsService.SetPassword(context.Config, id, newToken).RunSync()
					&& !contractEngine.GetContract(context.Config, contractId).PasswordStored)
				{
					contractEngine.ModifyContract(context.Config, contractId, true);
				}
			}
		}

		/// <summary>
		/// Same rules as the Guid overload, but the PasswordStored flag is read from the passed
		/// contract object rather than by reloading the contract.
		/// </summary>
		public void SaveRefreshToken(ProcessingContext context, IClxContract contract, ILoginSession session, bool avoidIfNotAlreadySaved)
		{
			var clxSigner = InterfaceProvider.Provide<IClxSigner>();
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var id = contract.Identification.ToString();
			var newToken = clxSigner.RefreshTokenFromSession(session);

			var passwordsService = InterfaceProvider.Provide<IPasswordsStore>();
			var previousToken = passwordsService.GetIdentity(context.Config, id).RunSync();

			if ((avoidIfNotAlreadySaved && !string.IsNullOrWhiteSpace(previousToken) && newToken != previousToken) ||
				(!avoidIfNotAlreadySaved && (string.IsNullOrWhiteSpace(previousToken) || newToken != previousToken)))
			{
				if (passwordsService.SetPassword(context.Config, id, newToken).RunSync()
					&& !contract.PasswordStored)
				{
					contractEngine.ModifyContract(context.Config, contract.Identification, true);
				}
			}
		}
		#endregion


		/// <summary>
		/// Backing field for the lazily created Instance.
		/// </summary>
		private static ClxHelper instance;
	}
}
