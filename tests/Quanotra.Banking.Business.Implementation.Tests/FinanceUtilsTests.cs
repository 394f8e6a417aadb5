/*
 * Runs each finance validator from IFinanceUtilsFactory, mostly on a valid sample and on a copy
 * with its final check character changed, so the checksum rules must reject the altered form. The
 * IBAN cases cover two countries, and a bare country code with check digits fails on format alone.
 */
using Quanotra.Banking.Business.Utils;
using Xunit;

namespace Quanotra.Banking.Business.Implementation.Tests
{
    public class FinanceUtilsTests : Fixture
    {
        [Theory]
        [InlineData("CH93 0076 2011 6238 5295 7", true)]
        [InlineData("CH93 0076 2011 6238 5295 8", false)]
        [InlineData("DZ580002100001113000000570", true)]
        [InlineData("DZ580002100001113000000571", false)]
        [InlineData("DZ12", false)]
        public void Iban_ChecksumAndCountryFormat(string iban, bool valid) =>
            Assert.Equal(valid, Get<IFinanceUtilsFactory>().CreateIbanUtils().IsValid(iban));

        [Fact]
        public void Numbers_AreCheckedWithTheirOwnChecksums()
        {
            var factory = Get<IFinanceUtilsFactory>();
            Assert.True(factory.CreateReferenceNumberUtils().IsValid("21 00000 00003 13947 14300 09017"));
            Assert.False(factory.CreateReferenceNumberUtils().IsValid("21 00000 00003 13947 14300 09018"));
            Assert.True(factory.CreateCreditorReferenceUtils().IsValid("RF18 5390 0754 7034"));
            Assert.False(factory.CreateCreditorReferenceUtils().IsValid("RF19 5390 0754 7034"));
            Assert.True(factory.CreatePostalAccountUtils().IsValid("01-162-8"));
            Assert.False(factory.CreatePostalAccountUtils().IsValid("01-162-9"));
            Assert.True(factory.CreateBicUtils().IsValid("POFICHBEXXX"));
            // A digit in the fifth position breaks the BIC format, which needs letters for the
            // country code there.
            Assert.False(factory.CreateBicUtils().IsValid("POFI1HBE"));
            // Canonicalize must turn text with accents and a typographic apostrophe into a form
            // IsValid accepts, while text containing a CR LF break is rejected.
            Assert.True(factory.CreateSwiftUtils().IsValid(factory.CreateSwiftUtils().Canonicalize("Zürich, Rue de l’Église 3")));
            Assert.False(factory.CreateSwiftUtils().IsValid("Zürich\r\nGenève"));
        }
    }
}
