/*
 * Checks how an accounting info decides export exclusion: a custom management other than Automatic
 * wins over the computed management. Each case sets only the two managements and the text type and
 * leaves every other field null.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Xunit;

namespace Quanotra.Banking.Model.Implementation.Tests
{
    public class AccountingInfoRulesTests
    {
        /// <summary>
        /// With Automatic the computed value decides, so Accounted stays included and
        /// ExcludedIgnored is excluded. KeepedPending over ExcludedIbanIgnored is not excluded but
        /// still counts for IsExcludedOrKeeped.
        /// </summary>
        [Theory]
        [InlineData(TransactionManagement.Accounted, CustomTransactionManagement.Automatic, false, false)]
        [InlineData(TransactionManagement.ExcludedIgnored, CustomTransactionManagement.Automatic, true, true)]
        [InlineData(TransactionManagement.ExcludedStartingDate, CustomTransactionManagement.Accounted, false, false)]
        [InlineData(TransactionManagement.Accounted, CustomTransactionManagement.Excluded, true, true)]
        [InlineData(TransactionManagement.ExcludedIbanIgnored, CustomTransactionManagement.KeepedPending, false, true)]
        public void ExportExclusionFollowsCustomThenComputedManagement(TransactionManagement management, CustomTransactionManagement custom, bool excluded, bool excludedOrKept)
        {
            // Registration runs for every case because no constructor does it.
            ModelInterfaceInitializer.Initialize();
            var info = InterfaceProvider.Provide<IAccountingInfoFactory>().Create(management, custom, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, AccountingTextType.Communication, null);

            Assert.Equal((excluded, excludedOrKept), (info.IsExcluded(), info.IsExcludedOrKeeped()));
        }
    }
}
