/*
 * Holds the accounting attributes of a statement entry as an immutable value. Most settings come
 * in pairs of a plain value and a custom value, such as transit account and custom transit
 * account, alongside a custom and a synthesized label, a text type and a period. The constructor
 * only stores what it is given and runs no checks, so null strings and null rates pass straight
 * through. Every With method copies all twenty values into a new instance and swaps in only the
 * ones it names, leaving the receiver untouched, so calls chain and a caller must keep the
 * returned object.
 */
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    /// <summary>
    /// Implements IAccountingInfo with get-only properties, and no member reassigns a property
    /// after construction.
    /// </summary>
    internal class AccountingInfo
        : IAccountingInfo
    {
        /// <summary>
        /// Takes all twenty values by position, and many neighbours share the type string, so
        /// swapping two arguments compiles without complaint and quietly moves a value into the
        /// wrong property. Every With method below calls this constructor in the same order, so
        /// changing the parameter order means changing each of those calls with it.
        /// </summary>
        public AccountingInfo(
            TransactionManagement management,
            CustomTransactionManagement customManagement,
            string transitAccount,
            string customTransitAccount,
            string assetsAccount,
            string customAssetsAccount,
            string groupNumber,
            string customGroupNumber,
            string pieceNumber,
            string customPieceNumber,
            string vatCode, 
            string customVatCode, 
            decimal? vatRate, 
            decimal? customVatRate, 
            string analyticCode, 
            string customAnalyticCode,
            string customAccountingLabel,
            string synthesizedAccountingLabel,
            AccountingTextType accountingTextType,
            string accountingPeriod
        )
        {
            // Each parameter goes straight into its property; nothing is trimmed, validated or
            // defaulted here, so an empty string or null stays as given.
            Management = management;
            CustomManagement = customManagement;
            TransitAccount = transitAccount;
            CustomTransitAccount = customTransitAccount;
            AssetsAccount = assetsAccount;
            CustomAssetsAccount = customAssetsAccount;
            GroupNumber = groupNumber;
            CustomGroupNumber = customGroupNumber;
            PieceNumber = pieceNumber;
            CustomPieceNumber = customPieceNumber;
            VatCode = vatCode;
            CustomVatCode = customVatCode;
            VatRate = vatRate;
            CustomVatRate = customVatRate;
            AnalyticCode = analyticCode;
            CustomAnalyticCode = customAnalyticCode;
            CustomAccountingLabel = customAccountingLabel;
            SynthesizedAccountingLabel = synthesizedAccountingLabel;
            AccountingTextType = accountingTextType;
            AccountingPeriod = accountingPeriod;
        }

        /// <summary>
        /// Replaces only Management; CustomManagement keeps its value, so the plain and custom
        /// management can differ on the returned copy.
        /// </summary>
        public IAccountingInfo WithManagement(TransactionManagement management)
        {
            // Arguments follow the constructor's order exactly; only the first comes from the
            // parameter, and every other one is read from this instance.
            return new AccountingInfo
            (
                management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Counterpart of WithManagement for the custom slot: Management is carried over unchanged
        /// and only CustomManagement takes the new value.
        /// </summary>
        public IAccountingInfo WithCustomManagement(CustomTransactionManagement customManagement)
        {
            return new AccountingInfo
            (
                Management,
                customManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Replaces TransitAccount and AssetsAccount together, and this class has no method for
        /// just one of them. To change one, a caller passes the other's current value back in;
        /// passing null clears it. The custom pair is untouched.
        /// </summary>
        public IAccountingInfo WithAccountingNumbers(string transitAccount, string assetsAccount)
        {
            // The new values land in the third and fifth positions, matching TransitAccount and
            // AssetsAccount; the custom accounts in positions four and six are carried over.
            return new AccountingInfo
(
                Management,
                CustomManagement,
                transitAccount,
                CustomTransitAccount,
                assetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// The parameters are named like the plain accounts, but only the custom pair is filled.
        /// For example, on an instance with TransitAccount "X", calling it with "A" and "B" yields
        /// TransitAccount "X", CustomTransitAccount "A" and CustomAssetsAccount "B".
        /// </summary>
        public IAccountingInfo WithCustomAccountingNumbers(string transitAccount, string assetsAccount)
        {
            // transitAccount and assetsAccount go into positions four and six, each right after
            // its plain counterpart, which is read back from this instance.
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                transitAccount,
                AssetsAccount,
                assetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Sets GroupNumber only; CustomGroupNumber is copied as it is.
        /// </summary>
        public IAccountingInfo WithGroupNumber(string groupNumber)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                groupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// The parameter has the same name as in WithGroupNumber, but the value goes into
        /// CustomGroupNumber, the eighth constructor position, while GroupNumber is kept.
        /// </summary>
        public IAccountingInfo WithCustomGroupNumber(string groupNumber)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                groupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Sets PieceNumber only; CustomPieceNumber is copied unchanged from this instance.
        /// </summary>
        public IAccountingInfo WithPieceNumber(string pieceNumber)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                pieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Writes its parameter into CustomPieceNumber, the tenth constructor position, and keeps
        /// PieceNumber as it was.
        /// </summary>
        public IAccountingInfo WithCustomPieceNumber(string pieceNumber)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                pieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Replaces the VAT code, the VAT rate and the analytic code together, all on the plain
        /// side, and stores a null rate as null rather than as zero. To change just one of the
        /// three, the other two must be passed back from this instance.
        /// </summary>
        public IAccountingInfo WithCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            // vatCode, vatRate and analyticCode go to positions eleven, thirteen and fifteen, each
            // just before the custom value it pairs with.
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                vatCode,
                CustomVatCode,
                vatRate,
                CustomVatRate,
                analyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Takes the same three values as WithCodes but writes them to CustomVatCode, CustomVatRate
        /// and CustomAnalyticCode; the plain codes and rate stay as they were.
        /// </summary>
        public IAccountingInfo WithCustomCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            // Each custom value sits right after its plain counterpart, so each parameter takes
            // the second slot of its pair.
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                vatCode,
                VatRate,
                vatRate,
                AnalyticCode,
                analyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Sets the custom label and leaves SynthesizedAccountingLabel alone; the class keeps both
        /// side by side and picks neither.
        /// </summary>
        public IAccountingInfo WithCustomAccountingLabel(string accountingLabel)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                accountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Sets SynthesizedAccountingLabel, the eighteenth constructor position, and keeps
        /// CustomAccountingLabel.
        /// </summary>
        public IAccountingInfo WithSynthesizedAccountingLabel(string accountingLabel)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                accountingLabel,
                AccountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Changes only AccountingTextType; both labels are carried over as they are and are not
        /// regenerated for the new type.
        /// </summary>
        public IAccountingInfo WithAccountingTextType(AccountingTextType accountingTextType)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                accountingTextType,
                AccountingPeriod
            );
        }

        /// <summary>
        /// Sets AccountingPeriod, the last constructor argument, as a plain string with no format
        /// check; everything else is copied.
        /// </summary>
        public IAccountingInfo WithAccountingPeriod(string accountingPeriod)
        {
            return new AccountingInfo
            (
                Management,
                CustomManagement,
                TransitAccount,
                CustomTransitAccount,
                AssetsAccount,
                CustomAssetsAccount,
                GroupNumber,
                CustomGroupNumber,
                PieceNumber,
                CustomPieceNumber,
                VatCode,
                CustomVatCode,
                VatRate,
                CustomVatRate,
                AnalyticCode,
                CustomAnalyticCode,
                CustomAccountingLabel,
                SynthesizedAccountingLabel,
                AccountingTextType,
                accountingPeriod
            );
        }

        /// <summary>
        /// Plain management value; its custom counterpart has its own type and is changed only
        /// through WithCustomManagement.
        /// </summary>
        public TransactionManagement Management
        {
            get;
        }

        public CustomTransactionManagement CustomManagement
        {
            get;
        }

        /// <summary>
        /// Plain transit account; it can only be changed together with AssetsAccount, through
        /// WithAccountingNumbers.
        /// </summary>
        public string TransitAccount
        {
            get;
        }

        public string CustomTransitAccount
        {
            get;
        }

        public string AssetsAccount
        {
            get;
        }

        public string CustomAssetsAccount
        {
            get;
        }

        public string GroupNumber
        {
            get;
        }
        
        public string CustomGroupNumber
        {
            get;
        }

        public string PieceNumber
        {
            get;
        }

        public string CustomPieceNumber
        {
            get;
        }

        public string VatCode
        {
            get;
        }

        public string CustomVatCode
        {
            get;
        }

        /// <summary>
        /// Nullable, so an absent rate stays distinct from a rate of zero.
        /// </summary>
        public decimal? VatRate
        {
            get;
        }

        public decimal? CustomVatRate
        {
            get;
        }

        public string AnalyticCode
        {
            get;
        }

        public string CustomAnalyticCode
        {
            get;
        }

        /// <summary>
        /// This class has no plain label next to this one; the custom and synthesized labels are
        /// its only two label values.
        /// </summary>
        public string CustomAccountingLabel
        {
            get;
        }

        public string SynthesizedAccountingLabel
        {
            get;
        }

        public AccountingTextType AccountingTextType
        {
            get;
        }

        /// <summary>
        /// Kept as the string given, so whatever period format callers use passes through
        /// unchanged.
        /// </summary>
        public string AccountingPeriod
        {
            get;
        }
    }
}
