/*
 * Holds what one EBICS login needs: the user, partner, bank, password, protocol version text,
 * signing service, key store and bank keys. It registers with LoginSession as ContractType.Ebics.
 * Every value is set once by the constructor without checks and exposed read-only.
 * EbicsTransmitter casts its ILoginSession to this type and reads these values.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Transmission.Implementation.Login;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
    internal class EbicsLoginSession : LoginSession, ILoginSession
    {

        /// <summary>
        /// Json.NET rebuilds sessions in EbicsLoginSessionFactory.CreateFromJson through this
        /// constructor by matching JSON property names to parameter names, so renaming a parameter
        /// changes what stored JSON restores.
        /// </summary>
        public EbicsLoginSession(IEbicsUser                 user,
                                 IEbicsPartner              partner,
                                 IEbicsBank                 bank,
                                 string                     password,
                                 string                     ebicsVersion,
                                 IEbicsBankSigningService   bankSigningService,
                                 IEbicsKeyStore             keyStore,
                                 IEbicsBankKeys             bankKeys)
            : base(ContractType.Ebics)
        {
            this.User                   = user;
            this.Partner                = partner;
            this.Bank                   = bank;
            this.Password               = password;
            this.EbicsVersion           = ebicsVersion;
            this.BankSigningService     = bankSigningService;
            this.KeyStore               = keyStore;
            this.BankKeys               = bankKeys;
        }

        public IEbicsUser User { get; }

        public IEbicsPartner Partner { get; }

        public IEbicsBank Bank { get; }
        public string Password { get; }

        /// <summary>
        /// EbicsTransmitter maps this text with ToEbicsVersion: 2.4 and 2.5 each pick a client, and
        /// 3.0 throws NotImplementedException.
        /// </summary>
        public string EbicsVersion { get; }

        /// <summary>
        /// May be null; uploads then fall back to order attribute OZHNN.
        /// </summary>
        public IEbicsBankSigningService BankSigningService { get; }

        public IEbicsKeyStore KeyStore { get; }

        public IEbicsBankKeys BankKeys { get; }
    }
}
