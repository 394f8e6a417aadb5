/*
 * Loads the bank registry and builds a resolver from it. The tests check lookups by clearing
 * number and conversions of account numbers to IBANs, including inputs the resolver must answer
 * with a status instead of an exception.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace Quanotra.Pay.SixIbanTool.Tests
{
    public class BankRegistryTests
    {
        private static async Task<IIbanResolver> LoadResolver()
        {
            // Setup must run before GetResolver; it is given the test's output folder.
            IbanResolver.Setup(AppContext.BaseDirectory);
            return IbanResolver.GetResolver(await BankRegistryLoader.Load());
        }

        [Fact]
        public async Task BankIsFoundByClearingNumberWithItsIsoInformation()
        {
            var resolution = (await LoadResolver()).GetBankUpdates("00762", 5);

            Assert.Equal("Beispielbank AG", resolution.Entry.Bank.Name);
            Assert.Equal("45", resolution.Entry.Bank.Address.BuildingNumber);
            var iso = Assert.IsType<IsoInformationV5>(resolution.Entry.IsoInformation);
            Assert.Equal("https://ebanking.beispielbank.example", iso.EBankingPlatform.Url);
            Assert.Equal("pain.001.001.03.ch.02", iso.EbicsServers[0].OrderTypeConfigurations[0].MessageType);
        }

        [Fact]
        public async Task AccountAndClearingNumberAreConvertedToIban()
        {
            var resolver = await LoadResolver();

            // Clearing 762 is padded to 00762 and followed by the account's digits 011623852957,
            // giving CH93 00762 011623852957. The bank's Iid keeps no leading zeros.
            var resolution = resolver.Resolve("0116-2385.295-7", "762");
            Assert.Equal(IbanResolutionStatus.IbanStructuredStrictOldSinglePayment, resolution.Status);
            Assert.Equal("CH9300762011623852957", resolution.Entry.Iban);
            Assert.Equal("762", resolution.Entry.Bank.Iid);

            // The same account behind institution id 30762 reads as a QR-IBAN.
            Assert.Equal(IbanResolutionStatus.QrIban, resolver.Resolve("CH1830762011623852957", null).Status);
        }

        [Fact]
        public async Task PostalAccountOfUnknownBankIsRefused()
        {
            var resolver = await LoadResolver();

            Assert.Equal(IbanResolutionStatus.BankResolvedByPC, resolver.Resolve("01-12345-6", null).Status);
            Assert.Equal(IbanResolutionStatus.BankPCCodeUnknown, resolver.Resolve("01-999999-9", null).Status);
        }

        [Fact]
        public async Task TooLongPostalAccountAndShortIbanAreAnsweredWithoutThrowing()
        {
            var resolver = await LoadResolver();

            // A postal account with a seven-digit middle part and a four-character IBAN must both
            // yield statuses that are not valid, not exceptions.
            Assert.False(resolver.Resolve("01-1234567-8", null).Status.IsValid());
            Assert.False(resolver.Resolve("CH12", null).Status.IsValid());
        }
    }
}
