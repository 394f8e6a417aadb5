/*
 * Registers an EBICS contract for a bank. It either reuses an EBICS user that can already be found
 * with the given credentials or initializes a new one against the bank's server. Run builds one
 * processing context, creates the contract and only then revalidates the bank's accounts, so that
 * step is not reached if creation throws. Both persistence paths follow the same order: create the
 * contract record, then store or restore the EBICS data, then optionally save the password under
 * the contract ID.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Login;
using System;
using Quanotra.Banking.Api.Commands.Internals;

internal class CreateEbicsContractCommandRunner
    : CommandRunner<CreateEbicsContractCommand>
{
    public override void Run()
    {
        var context = this.NewProcessingContext();

        this.CreateContract (context);
        BankAccountHelper.Instance.ValidateBankAccountsAfterContractChange (context, this.Command.BankId);
    }

    private void CreateContract(ProcessingContext context)
    {
        // Spaces are removed, so for example "AB 12 34" becomes "AB1234". A null ID stays null
        // through the ?. operator, and the same stripped values are used for every lookup and for
        // the display text.
        var userId = this.Command.UserId?.Replace(" ", "");
        var partnerId = this.Command.PartnerId?.Replace(" ", "");

        // Runs first, before the server lookup and before any key generation below.
        EbicsHelper.Instance.CheckEbicsUserDoesNotExist (context, this.Command.BankId, userId, partnerId);

        var ebicsServer = EbicsHelper.Instance.GetBankEbicsServer (context, this.Command.BankId, this.Command.Platform);
        // Returns a nullable ID. A non-null value makes the contract reference that existing user
        // instead of creating a new one.
        var existingEbicsUser = EbicsHelper.Instance.GetExistingEbicsUser (context, userId, partnerId, ebicsServer.HostId, this.Command.Password, ebicsServer.EbicsVersion);

        if (existingEbicsUser != null)
        {
            this.PersistWithExistingEbicsUser (existingEbicsUser.Value, userId, partnerId);
        }
        else
        {
            this.CreateContractWithNewEbicsUser (context, ebicsServer, userId, partnerId);
        }
    }

    private void CreateContractWithNewEbicsUser(ProcessingContext context, IEbicsServer ebicsServer, string userId, string partnerId)
    {
        // A fresh ID under which the contract, the user, the key store and the letters are all
        // stored.
        var ebicsId    = System.Guid.NewGuid ();
        var ebicsSigner = InterfaceProvider.Provide<IEbicsSigner>();

        var ebicsBank    = ebicsSigner.CreateBank    (this.Command.UserConfig, ebicsServer.HostId, ebicsServer.Url, ebicsServer.Name, ebicsServer.UseCertificates, ebicsServer.EbicsVersion);
        var ebicsPartner = ebicsSigner.CreatePartner (this.Command.UserConfig, partnerId, ebicsServer.HostId, ebicsServer.EbicsVersion);
        var ebicsUser    = ebicsSigner.CreateUser    (this.Command.UserConfig, userId, partnerId, this.Command.UserName, this.Command.UserEmail, this.Command.UserCountry, this.Command.UserOrganization, ebicsServer.EbicsVersion);
        // The bank signing service is passed only when UseBankSigningService converts to true;
        // otherwise null is passed. Every order type the server supports is handed to the session.
        var ebicsSession = ebicsSigner.CreateSession (this.Command.UserConfig, ebicsUser, ebicsPartner, ebicsBank, this.Command.Password, ebicsServer.EbicsVersion, this.Command.UseBankSigningService.ToValue() ? ebicsServer.BankSigningService : null, null, null, ebicsServer.GetAllSupportedOrderTypes());

        // The login session returned here is the one used by the export, by both requests and by
        // the letter generation.
        var ebicsLoginSession = ebicsSigner.GenerateKeyStore (this.Command.UserConfig, ebicsSession);
        var ebicsKeyStore     = ebicsSigner.ExportKeyStore (this.Command.UserConfig, ebicsLoginSession);

        // INI is sent and awaited before HIA. Both finish before anything is persisted, so an
        // exception here leaves no contract or stored keys behind.
        ebicsSigner.SendINIRequest (this.Command.UserConfig, ebicsLoginSession).RunSync ();
        ebicsSigner.SendHIARequest (this.Command.UserConfig, ebicsLoginSession).RunSync ();

        var ebicsLetters = ebicsSigner.GenerateInitializationLetters (this.Command.UserConfig, ebicsLoginSession);
        
        this.PersistWithNewEbicsUser (ebicsId, ebicsUser, ebicsPartner, ebicsBank, ebicsKeyStore, ebicsLetters);
    }

    private void PersistWithNewEbicsUser
    (
        System.Guid ebicsId,
        IEbicsUser user,
        IEbicsPartner partner,
        IEbicsBank bank,
        IEbicsKeyStore keyStore,
        IEbicsLetters letters
    )
    {
        var ebicsEngine = EngineProvider.Get<IEbicsEngine>();
        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();

        var contractFactory = InterfaceProvider.Provide<ITransmissionContractFactory>();

        // Display text of the form "AB1234 (P567)", built from the user's and the partner's
        // identifications.
        var ebicsIdentification = user.User.Identification + " (" + partner.Partner.Identification + ")";
        var ebicsContract       = contractFactory.CreateEbics (this.Command.ContractId, this.Command.BankId, ebicsIdentification, ebicsId, this.Command.Platform, this.Command.UseBankSigningService);
        
        // The contract is created before the EBICS data is written. The catch below deletes it
        // again if storing the user, key store or letters throws an EbicsException; any other
        // exception type leaves it in place.
        contractEngine.CreateContract (this.Command.UserConfig, ebicsContract);

        try
        {
            ebicsEngine.CreateUser (this.Command.UserConfig, ebicsId, this.Command.Password, user, partner, bank);
            ebicsEngine.SaveKeyStore (this.Command.UserConfig, ebicsId, keyStore);
            ebicsEngine.SaveLetters (this.Command.UserConfig, ebicsId, letters);
        }
        catch (EbicsException)
        {
            contractEngine.DeleteContract (this.Command.UserConfig, this.Command.ContractId);
            throw;
        }

        // The contract is modified with true only when the password store reports success.
        if (this.SavePassword ())
        {
            contractEngine.ModifyContract (this.Command.UserConfig, ebicsContract.Identification, true);
        }
    }

    private void PersistWithExistingEbicsUser
    (
        System.Guid ebicsId,
        string userId,
        string partnerId
    )
    {
        var ebicsEngine    = EngineProvider.Get<IEbicsEngine>();
        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();

        var contractFactory = InterfaceProvider.Provide<ITransmissionContractFactory>();

        // Uses the stripped command IDs, because no user object is built on this path.
        var ebicsIdentification = userId + " (" + partnerId + ")";
        var ebicsContract       = contractFactory.CreateEbics (this.Command.ContractId, this.Command.BankId, ebicsIdentification, ebicsId, this.Command.Platform, this.Command.UseBankSigningService);
        
        contractEngine.CreateContract (this.Command.UserConfig, ebicsContract);

        // Restores the existing user under its existing ID, which the new contract now references.
        ebicsEngine.RestoreUser (this.Command.UserConfig, ebicsId);

        if (this.SavePassword ())
        {
            contractEngine.ModifyContract (this.Command.UserConfig, ebicsContract.Identification, true);
        }
    }

    private bool SavePassword()
    {
        // A null SavePassword counts as false, so nothing is stored and false is returned.
        if (this.Command.SavePassword ?? false)
        {
            var passwordsStore = InterfaceProvider.Provide<IPasswordsStore>();
            // The password is keyed by the string form of the contract ID.
            var id             = this.Command.ContractId.ToString ();

            return passwordsStore.SetPassword (this.Command.UserConfig, id, this.Command.Password).RunSync ();
        }
        else
        {
            return false;
        }
    }
}
}
