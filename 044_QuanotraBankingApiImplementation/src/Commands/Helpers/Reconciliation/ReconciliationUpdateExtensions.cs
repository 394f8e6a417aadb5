/*
 * Fills in the reconciliation data on bank statement transactions and on their details, then
 * validates them. The data set here covers the BVR number, matching rule, account pair, management
 * status, piece and group numbers, VAT and analytic codes, and synthesized label. The template and
 * the IBAN and BVR accounting plans are resolved once from the booking date. Each step then takes
 * the value returned by the step before it, so later steps see what earlier ones set: the type,
 * the matching rule, the accounts and the group number. The PieceNumberCounter from the
 * ProcessingContext is shared and advances each time a piece number is handed out. LinkCharges
 * runs afterwards over a list of details and gives each "charges-" detail the piece number of the
 * payment detail it names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Bvr;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation
{
  /// <summary>
  /// Stateless extension methods with paired overloads, one for IStatementTransaction and one for
  /// IStatementTransactionDetail. The transaction overloads read the booking date from the
  /// transaction; the detail overloads receive booking date, value date and IBAN from the caller.
  /// </summary>
  internal static class ReconciliationUpdateExtensions
  {
    /// <summary>
    /// Runs the full pipeline for one transaction. Validation runs only when the transaction has no
    /// details.
    /// </summary>
    public static IStatementTransaction UpdateAndValidate(this IStatementTransaction transaction, ProcessingContext context, IIbanAccount ibanAccount, IEnumerable<IBvrAccount> bvrAccounts, string startingDate, IEnumerable<IAccountingPlanTemplate> templates)
    {
      // Must run before GetBvrInfo, which looks up the BVR account by transaction.BvrNumber, so a
      // number derived from the QR-IBAN takes part in that lookup.
      transaction = transaction.WithBvrNumberFromQrIban(bvrAccounts);

      // A blank starting date becomes DateTime.MinValue, so no booking date can fall before it and
      // nothing is marked ExcludedStartingDate.
      var ibanStartingDate = string.IsNullOrWhiteSpace(startingDate) ? DateTime.MinValue : startingDate.AsDate();
      // The matching template is chosen by booking date. Its identification is stored by
      // WithTemplate and read back by UpdateCodes through the local GetMatchingTemplate overload.
      var template = AccountingPlansHelper.Instance.GetMatchingTemplate(transaction.BookingDate, templates);
      // The cast with as yields null when the current plan is not an IBAN plan. A null plan gives
      // an empty matching rule and blank accounts, and management falls back to Accounted or the
      // BVR plan.
      var ibanPlan = AccountingPlansHelper.Instance.GetCurrentPlan(transaction.BookingDate, templates, ibanAccount?.AccountingPlans) as IIbanAccountingPlan;
      // Both values are null when ibanAccount is null, and a BVR account without a matching plan
      // leaves bvrPlan null.
      var (bvrAccount, bvrPlan) = GetBvrInfo(transaction, templates, ibanAccount, bvrAccounts);

      // UpdateGroupedBvr comes first because it can change the type to IssuedCredit. The
      // later steps branch on that type.
      return transaction
          .WithTemplate(template?.Identification)
          .UpdateGroupedBvr(context.Config, bvrAccount)
          .UpdateMatchingRule(context.Config, ibanAccount, ibanPlan)
          .UpdateAccounts(context.Config, ibanAccount, ibanPlan, bvrAccount, bvrPlan)
          .UpdateManagement(context.Config, ibanAccount, ibanPlan, bvrPlan, ibanStartingDate)
          .UpdatePieceNumber(context.Config, context.PieceCounter)
          .UpdateCodes(context.Config, ibanPlan, templates)
          .UpdateSynthesizedLabel(context.Config, ibanPlan, bvrPlan)
          .Validate(context.Config, ibanAccount, ibanPlan, bvrAccount, bvrPlan, templates);
    }

    /// <summary>
    /// Detail counterpart of the pipeline. bookingDate and valueDate are passed in rather than read
    /// from the detail. When newBvrs is not null, it replaces the engine lookup of BVR
    /// notifications.
    /// </summary>
    public static IStatementTransactionDetail UpdateAndValidate(this IStatementTransactionDetail detail, ProcessingContext context, string transactionIban, IIbanAccount ibanAccount, IEnumerable<IBvrAccount> bvrAccounts, string startingDate, IEnumerable<IAccountingPlanTemplate> templates, DateTime? bookingDate, DateTime? valueDate, IEnumerable<IBvrNotification> newBvrs)
    {
      // A detail in any other status is returned as is: no piece number is taken from the counter
      // and no validation runs.
      if (detail.Status != TransactionStatus.Pending)
      {
        return detail;
      }

      detail = detail.WithBvrNumberFromQrIban(bvrAccounts);

      var ibanStartingDate = string.IsNullOrWhiteSpace(startingDate) ? DateTime.MinValue : startingDate.AsDate();
      var template = AccountingPlansHelper.Instance.GetMatchingTemplate(bookingDate, templates);
      var ibanPlan = AccountingPlansHelper.Instance.GetCurrentPlan(bookingDate, templates, ibanAccount?.AccountingPlans) as IIbanAccountingPlan;
      // This overload can also find the BVR account through the reference number when the detail
      // has no BVR number yet.
      var (bvrAccount, bvrPlan) = GetBvrInfo(context.Config, context.Provider, detail, templates, ibanAccount, bvrAccounts, bookingDate, newBvrs);

      // UpdateBvrNumber may turn a credit into IssuedCredit, which disables rule matching, so it
      // runs first. UpdateGroupNumber must precede UpdatePieceNumber, because issued details take
      // their piece number from the group number. UpdateCodes reads the transit account from
      // AccountingInfo, so it runs after UpdateAccounts.
      return detail
          .WithTemplate(template?.Identification)
          .UpdateBvrNumber(context.Config, bvrAccount)
          .UpdateMatchingRule(context.Config, ibanAccount, ibanPlan)
          .UpdateAccounts(context.Config, ibanAccount, ibanPlan, bvrAccount, bvrPlan)
          .UpdateManagement(context.Config, ibanAccount, ibanPlan, bvrPlan, ibanStartingDate, bookingDate)
          .UpdateGroupNumber(context.Config, bvrAccount)
          .UpdatePieceNumber(context.Config, context.PieceCounter)
          .UpdateCodes(context.Config, ibanPlan, bookingDate, templates)
          .UpdateSynthesizedLabel(context.Config, ibanPlan, bvrPlan, bookingDate, valueDate, transactionIban)
          .Validate(context.Config, transactionIban, ibanAccount, ibanPlan, bvrAccount, bvrPlan, bookingDate, valueDate, templates);
    }

    /// <summary>
    /// Links charge details to the payment detail they belong to. A piece number such as
    /// "charges-42" splits on '-' and only index 1, "42", is taken as the identification of the
    /// payment detail. The charge takes that detail's piece number, and its label becomes the
    /// charge label, " / ", then the payment label, cut to 116 characters.
    /// </summary>
    public static IEnumerable<IStatementTransactionDetail> LinkCharges(this IEnumerable<IStatementTransactionDetail> details)
    {
      // When no detail carries a "charges-" piece number, the input sequence is returned as it
      // was, without being copied into a list.
      if (details.Any(detail => (detail.AccountingInfo?.PieceNumber?.StartsWith("charges-")).ToValue() == true))
      {
        return details
           .Select(detail =>
           {
             if ((detail.AccountingInfo?.PieceNumber?.StartsWith("charges-")).ToValue() == true)
             {
               var splittedPieceNumber = detail.AccountingInfo.PieceNumber.Split('-');
               var identification = splittedPieceNumber[1];
               // Single throws unless exactly one detail in the input has that identification. The
               // piece number read here is the payment's value before this pass.
               var paymentDetail = details.Single(d => d.Identification == identification);

               return detail
                  .WithPieceNumber(paymentDetail.AccountingInfo?.PieceNumber)
                  .WithSynthesizedAccountingLabel(StringExtensions.CombineTexts(" / ", new[] { detail.AccountingInfo?.SynthesizedAccountingLabel, paymentDetail.AccountingInfo?.SynthesizedAccountingLabel }).Truncate(116));
             }

             return detail;
           }).ToList();
      }

      // Returned unchanged and unenumerated beyond the Any check.
      return details;
    }

    /// <summary>
    /// Issued types never get a rule, and a missing account or plan clears the rule to "". A blank
    /// MatchingRule is what UpdateAccounts, UpdateManagement, UpdateCodes and
    /// UpdateSynthesizedLabel test for.
    /// </summary>
    private static IStatementTransaction UpdateMatchingRule(this IStatementTransaction transaction, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan)
    {
      return ibanAccount != null && ibanPlan != null && transaction.Type != TransactionType.IssuedCredit && transaction.Type != TransactionType.IssuedDebit && transaction.Type != TransactionType.IssuedSalaryDebit
        ? transaction.IdentifyMatchingRule(config, ibanPlan)
        : transaction.WithMatchingRule("");
    }

    /// <summary>
    /// Same rule as the transaction overload, applied to a detail.
    /// </summary>
    private static IStatementTransactionDetail UpdateMatchingRule(this IStatementTransactionDetail detail, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan)
    {
      return ibanAccount != null && ibanPlan != null && detail.Type != TransactionType.IssuedCredit && detail.Type != TransactionType.IssuedDebit && detail.Type != TransactionType.IssuedSalaryDebit
        ? detail.IdentifyMatchingRule(config, ibanPlan)
        : detail.WithMatchingRule("");
    }

    /// <summary>
    /// Sets the counter account and the assets account of the IBAN plan. A matching rule takes
    /// precedence over the type. IssuedCredit takes its counter account from the BVR plan. Any type
    /// not listed in the switch, or a missing account or plan, gets ("", "").
    /// </summary>
    private static IStatementTransaction UpdateAccounts(this IStatementTransaction transaction, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan)
    {
      if (ibanAccount != null && ibanPlan != null)
      {
        var plan = ibanPlan;

        if (!string.IsNullOrWhiteSpace(transaction.MatchingRule))
        {
          // First throws if no rule in the plan has this title. MatchingRule is expected to come
          // from IdentifyMatchingRule on this same plan.
          var rule = plan.Rules.First(r => r.Title == transaction.MatchingRule);

          return transaction
               .WithAccountingNumbers(rule.Settings.AccountNumber, plan.Assets.AccountNumber);
        }

        switch (transaction.Type)
        {
          case TransactionType.UnknownDebit:
            return transaction
                 .WithAccountingNumbers(plan.TransitUnknownDebits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.UnknownCredit:
            return transaction
                 .WithAccountingNumbers(plan.TransitUnknownCredits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.IssuedDebit:
            return transaction
                 .WithAccountingNumbers(plan.TransitIssuedDebits.AccountNumber, plan.Assets.AccountNumber);
          case TransactionType.IssuedSalaryDebit:
            return transaction
                 .WithAccountingNumbers(plan.TransitIssuedSalaryDebits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.Charges:
            return transaction
                 .WithAccountingNumbers(plan.Charges.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.PositiveInterests:
            return transaction
                 .WithAccountingNumbers(plan.PositiveInterests.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.NegativeInterests:
            return transaction
                 .WithAccountingNumbers(plan.NegativeInterests.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.CashDeposit:
          case TransactionType.CashWithdrawal:
            return transaction
                 .WithAccountingNumbers(plan.Cash.AccountNumber, plan.Assets.AccountNumber);

          // Without a BVR account and plan, the assets side is still filled but the counter
          // account stays blank.
          case TransactionType.IssuedCredit:
            return bvrAccount is not null && bvrPlan is not null
              ? transaction.WithAccountingNumbers(bvrPlan.TransitIssuedCredits.AccountNumber, plan.Assets.AccountNumber)
              : transaction.WithAccountingNumbers("", plan.Assets.AccountNumber);
        }
      }

      // Reached when the account or plan is missing, or when the type has no case in the switch.
      return transaction
          .WithAccountingNumbers("", "");
    }

    /// <summary>
    /// Mirrors the transaction overload. The plan arrives as IAccountingPlan and is cast back to
    /// IIbanAccountingPlan.
    /// </summary>
    private static IStatementTransactionDetail UpdateAccounts(this IStatementTransactionDetail detail, IUserConfig config, IIbanAccount ibanAccount, IAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan)
    {
      if (ibanAccount != null && ibanPlan != null)
      {
        var plan = ibanPlan as IIbanAccountingPlan;

        if (!string.IsNullOrWhiteSpace(detail.MatchingRule))
        {
          // Same precondition: MatchingRule must name a rule of this plan, or First throws.
          var rule = plan.Rules.First(r => r.Title == detail.MatchingRule);

          return detail
               .WithAccountingNumbers(rule.Settings.AccountNumber, plan.Assets.AccountNumber);
        }

        switch (detail.Type)
        {
          case TransactionType.UnknownDebit:
            return detail
                 .WithAccountingNumbers(plan.TransitUnknownDebits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.UnknownCredit:
            return detail
                 .WithAccountingNumbers(plan.TransitUnknownCredits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.IssuedDebit:
            return detail
                 .WithAccountingNumbers(plan.TransitIssuedDebits.AccountNumber, plan.Assets.AccountNumber);
          case TransactionType.IssuedSalaryDebit:
            return detail
                 .WithAccountingNumbers(plan.TransitIssuedSalaryDebits.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.Charges:
            return detail
                 .WithAccountingNumbers(plan.Charges.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.PositiveInterests:
            return detail
                 .WithAccountingNumbers(plan.PositiveInterests.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.NegativeInterests:
            return detail
                 .WithAccountingNumbers(plan.NegativeInterests.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.CashDeposit:
          case TransactionType.CashWithdrawal:
            return detail
                 .WithAccountingNumbers(plan.Cash.AccountNumber, plan.Assets.AccountNumber);

          case TransactionType.IssuedCredit:
            return bvrAccount is not null && bvrPlan is not null
              ? detail.WithAccountingNumbers(bvrPlan.TransitIssuedCredits.AccountNumber, plan.Assets.AccountNumber)
              : detail.WithAccountingNumbers("", plan.Assets.AccountNumber);
        }
      }

      return detail.WithAccountingNumbers("", "");
    }

    /// <summary>
    /// Marks a credit as a grouped BVR payment: its type becomes IssuedCredit and it gets a
    /// BVR number. A type other than these two credit types always has its BVR number cleared.
    /// </summary>
    private static IStatementTransaction UpdateGroupedBvr(this IStatementTransaction transaction, IUserConfig config, IBvrAccount bvrAccount)
    {
      // Only these two credit types can become grouped BVR payments.
      if (transaction.Type == TransactionType.UnknownCredit || transaction.Type == TransactionType.IssuedCredit)
      {
        // At least one piece of BVR evidence is needed. GetBvrInfo for transactions falls back to
        // the first BVR account of the IBAN, so on an IBAN that has BVR accounts this check passes
        // even without a BVR number.
        if (bvrAccount != null || !string.IsNullOrWhiteSpace(transaction.BvrNumber) || !string.IsNullOrWhiteSpace(transaction.QrIban))
        {
          if (transaction.TransactionCodes.IsGroupedBvr(transaction.AdditionalInformation))
          {
            // The number is chosen as follows. With a QR-IBAN, the account's BVR number is
            // preferred and the transaction's own number is the fallback. Without a QR-IBAN, the
            // transaction's number is preferred and the account's number is the fallback. Example:
            // no QR-IBAN, BvrNumber blank, account number present, so the account number is used.
            return transaction
              .WithType(TransactionType.IssuedCredit)
              .WithBvrNumber(!string.IsNullOrWhiteSpace(transaction.QrIban)
                  ? (!string.IsNullOrWhiteSpace(bvrAccount?.BvrNumber)
                      ? (bvrAccount?.BvrNumber)
                      : (transaction.BvrNumber))
                  : (!string.IsNullOrWhiteSpace(transaction.BvrNumber)
                      ? (transaction.BvrNumber)
                      : (bvrAccount?.BvrNumber)));
          }
        }
      }

      // A credit that is not grouped keeps its type and BVR number. Every other type has its BVR
      // number cleared.
      return transaction.Type == TransactionType.UnknownCredit || transaction.Type == TransactionType.IssuedCredit
        ? transaction
        : transaction.WithBvrNumber("");
    }

    /// <summary>
    /// A credit with no BVR number but with a reference number, for which GetBvrInfo found a BVR
    /// account, becomes IssuedCredit and takes that account's number. Unlike the transaction
    /// overload, this one never clears a number.
    /// </summary>
    private static IStatementTransactionDetail UpdateBvrNumber(this IStatementTransactionDetail detail, IUserConfig config, IBvrAccount bvrAccount)
    {
      if (detail.IsCredit && string.IsNullOrWhiteSpace(detail.BvrNumber)
        && !string.IsNullOrWhiteSpace(detail.RemittanceInformation?.ReferenceNumber) && bvrAccount is not null)
      {
        return detail
          .WithType(TransactionType.IssuedCredit)
          .WithBvrNumber(bvrAccount.BvrNumber);
      }

      return detail;
    }

    /// <summary>
    /// Sets the management status in order of priority. Reconciliation disabled on the account wins
    /// over ExcludedStartingDate, ExcludedStartingDate wins over the rule or type setting, and Accounted is the fallback.
    /// </summary>
    private static IStatementTransaction UpdateManagement(this IStatementTransaction transaction, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccountingPlan bvrPlan, DateTime startingDate)
    {
      // Disabling reconciliation on the IBAN account overrides everything below.
      if ((ibanAccount?.AccountingOptions?.IgnoreReconciliation).ToValue() == true)
      {
        return transaction.WithManagement(TransactionManagement.ExcludedIbanIgnored);
      }

      // Only a booking date strictly before the starting date is ExcludedStartingDate. A missing booking date
      // is never ExcludedStartingDate.
      if (transaction.BookingDate.HasValue && transaction.BookingDate.Value.CompareTo(startingDate) < 0)
      {
        return transaction.WithManagement(TransactionManagement.ExcludedStartingDate);
      }

      // The IBAN plan's settings decide only for a rule or a listed type. Unlisted types,
      // IssuedCredit among them, continue to the BVR check.
      if (ibanPlan != null)
      {
        if (!string.IsNullOrWhiteSpace(transaction.MatchingRule))
        {
          // First throws if the plan has no rule with this title.
          var rule = ibanPlan.Rules.First(r => r.Title == transaction.MatchingRule);

          return transaction
             .WithUpdatedManagement((rule.Settings as IRuleAccountingSettings).Ignore);
        }

        switch (transaction.Type)
        {
          case TransactionType.UnknownDebit:
            return transaction
              .WithUpdatedManagement((ibanPlan.TransitUnknownDebits as IDefaultAccountingSettings).Ignore);

          case TransactionType.UnknownCredit:
            return transaction
              .WithUpdatedManagement((ibanPlan.TransitUnknownCredits as IDefaultAccountingSettings).Ignore);

          case TransactionType.IssuedDebit:
            return transaction
              .WithUpdatedManagement((ibanPlan.TransitIssuedDebits as IDefaultAccountingSettings).Ignore);
          case TransactionType.IssuedSalaryDebit:
            return transaction
              .WithUpdatedManagement((ibanPlan.TransitIssuedSalaryDebits as IDefaultAccountingSettings).Ignore);

          case TransactionType.Charges:
            return transaction
              .WithUpdatedManagement((ibanPlan.Charges as IDefaultAccountingSettings).Ignore);

          case TransactionType.PositiveInterests:
            return transaction
              .WithUpdatedManagement((ibanPlan.PositiveInterests as IDefaultAccountingSettings).Ignore);

          case TransactionType.NegativeInterests:
            return transaction
              .WithUpdatedManagement((ibanPlan.NegativeInterests as IDefaultAccountingSettings).Ignore);

          // Cash deposits and withdrawals have separate ignore flags on the same cash settings.
          case TransactionType.CashDeposit:
            return transaction
              .WithUpdatedManagement((ibanPlan.Cash as ICashAccountingSettings).DepositIgnore);

          case TransactionType.CashWithdrawal:
            return transaction
              .WithUpdatedManagement((ibanPlan.Cash as ICashAccountingSettings).WithdrawalIgnore);
        }
      }

      // Reached also when ibanPlan is null, so an IssuedCredit still follows its BVR plan's ignore
      // flag.
      if (bvrPlan != null && transaction.Type == TransactionType.IssuedCredit)
      {
        return transaction
          .WithUpdatedManagement((bvrPlan.TransitIssuedCredits as IDefaultAccountingSettings).Ignore);
      }

      return transaction
        .WithUpdatedManagement(false);
    }

    /// <summary>
    /// Same order as the transaction overload, but the starting date is compared with the booking
    /// date passed in by the caller.
    /// </summary>
    private static IStatementTransactionDetail UpdateManagement(this IStatementTransactionDetail detail, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccountingPlan bvrPlan, DateTime startingDate, DateTime? bookingDate)
    {
      if ((ibanAccount?.AccountingOptions?.IgnoreReconciliation).ToValue() == true)
      {
        return detail.WithManagement(TransactionManagement.ExcludedIbanIgnored);
      }

      // Strictly earlier dates only; a null bookingDate never excludes.
      if (bookingDate.HasValue && bookingDate.Value.CompareTo(startingDate) < 0)
      {
        return detail.WithManagement(TransactionManagement.ExcludedStartingDate);
      }

      if (ibanPlan != null)
      {
        if (!string.IsNullOrWhiteSpace(detail.MatchingRule))
        {
          var rule = ibanPlan.Rules.First(r => r.Title == detail.MatchingRule);

          return detail
             .WithUpdatedManagement((rule.Settings as IRuleAccountingSettings).Ignore);
        }

        switch (detail.Type)
        {
          case TransactionType.UnknownDebit:
            return detail
              .WithUpdatedManagement((ibanPlan.TransitUnknownDebits as IDefaultAccountingSettings).Ignore);

          case TransactionType.UnknownCredit:
            return detail
              .WithUpdatedManagement((ibanPlan.TransitUnknownCredits as IDefaultAccountingSettings).Ignore);

          case TransactionType.IssuedDebit:
            return detail
              .WithUpdatedManagement((ibanPlan.TransitIssuedDebits as IDefaultAccountingSettings).Ignore);
          case TransactionType.IssuedSalaryDebit:
            return detail
              .WithUpdatedManagement((ibanPlan.TransitIssuedSalaryDebits as IDefaultAccountingSettings).Ignore);

          case TransactionType.Charges:
            return detail
              .WithUpdatedManagement((ibanPlan.Charges as IDefaultAccountingSettings).Ignore);

          case TransactionType.PositiveInterests:
            return detail
              .WithUpdatedManagement((ibanPlan.PositiveInterests as IDefaultAccountingSettings).Ignore);

          case TransactionType.NegativeInterests:
            return detail
              .WithUpdatedManagement((ibanPlan.NegativeInterests as IDefaultAccountingSettings).Ignore);

          case TransactionType.CashDeposit:
            return detail
              .WithUpdatedManagement((ibanPlan.Cash as ICashAccountingSettings).DepositIgnore);

          case TransactionType.CashWithdrawal:
            return detail
              .WithUpdatedManagement((ibanPlan.Cash as ICashAccountingSettings).WithdrawalIgnore);
        }
      }

      // IssuedCredit details follow the BVR plan, as transactions do.
      if (bvrPlan != null && detail.Type == TransactionType.IssuedCredit)
      {
        return detail
          .WithUpdatedManagement((bvrPlan.TransitIssuedCredits as IDefaultAccountingSettings).Ignore);
      }

      return detail
        .WithUpdatedManagement(false);
    }

    /// <summary>
    /// Derives the group number of a credit from the bill number inside its reference. Example: a
    /// 16-character reference starting "0001234" gives the bill "0001234". That parses to 1234, is
    /// padded to "000001234", and with no file prefix becomes "D000001234".
    /// </summary>
    private static IStatementTransactionDetail UpdateGroupNumber(this IStatementTransactionDetail detail, IUserConfig config, IBvrAccount bvrAccount)
    {
      var referenceNumber = detail.RemittanceInformation?.ReferenceNumber;

      // Debits and credits without a reference keep their group number.
      if (detail.IsCredit && !string.IsNullOrWhiteSpace(referenceNumber))
      {
        if (bvrAccount != null)
        {
          // The bill number must parse as an integer under the invariant culture. Parsing drops
          // leading zeros before the padding to nine digits.
          var billNumber = GetBillNumber(referenceNumber, bvrAccount.ReferenceFormat);
          var billNumberToParse = string.IsNullOrWhiteSpace(billNumber) ? null : billNumber;
          var digitNumber = billNumberToParse is not null ? int.Parse(billNumberToParse, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) : null;
          return detail
            .WithGroupNumber((!string.IsNullOrWhiteSpace(bvrAccount.CresusFilePrefix) ? bvrAccount.CresusFilePrefix : "D") + digitNumber.PadLeft(9, '0'));
        }
        // A credit with a reference but no BVR account has its group number cleared.
        return detail
          .WithGroupNumber("");
      }

      return detail;
    }

    /// <summary>
    /// Only a transaction without details gets a piece number here, and only when it has none yet.
    /// An existing piece number is kept and the counter does not advance.
    /// </summary>
    private static IStatementTransaction UpdatePieceNumber(this IStatementTransaction transaction, IUserConfig config, PieceNumberCounter counter)
    {
      if (!transaction.Details.Ensure().Any())
      {
        if (string.IsNullOrWhiteSpace(transaction.AccountingInfo?.PieceNumber))
        {
          return transaction.WithPieceNumber(counter.GetNext());
        }
      }

      return transaction;
    }

    /// <summary>
    /// Issued debits and credits derive their piece number from the group number. All other types
    /// draw from the shared counter when they have no piece number yet.
    /// </summary>
    private static IStatementTransactionDetail UpdatePieceNumber(this IStatementTransactionDetail detail, IUserConfig config, PieceNumberCounter counter)
    {
      if (detail.Type == TransactionType.IssuedDebit || detail.Type == TransactionType.IssuedCredit)
      {
        // A non-blank custom group number wins. A missing group number becomes "" so that
        // Regex.Match is not handed null.
        var number = string.IsNullOrWhiteSpace(detail.AccountingInfo?.CustomGroupNumber) ? detail.AccountingInfo?.GroupNumber ?? "" : detail.AccountingInfo?.CustomGroupNumber;

        // GroupNumberPattern accepts one leading character followed by 7 to 9 digits. "D000001234"
        // captures "000001234", and TryParse yields 1234, stored as "1234". A prefix of two or
        // more characters does not match, and the piece number then stays as it was.
        var match = GroupNumberPattern.Match(number);

        if (match.Success && match.Groups.Count == 2)
        {
          int n = -1;

          // Nine digits always fit in an int, since 999999999 is below int.MaxValue.
          if (int.TryParse(match.Groups[1].Value, out n))
          {
            return detail
              .WithPieceNumber(n.ToString(CultureInfo.InvariantCulture));
          }
        }
      }
      else
      {
        // An existing piece number is kept and the counter does not advance.
        if (string.IsNullOrWhiteSpace(detail.AccountingInfo?.PieceNumber))
        {
          return detail.WithPieceNumber(counter.GetNext());
        }
      }

      return detail;
    }

    /// <summary>
    /// Sets the VAT code, VAT rate and analytic code from the template account that matches the
    /// transit account. Non-blank values on a matching rule override the account's codes. Anything
    /// missing along the way gives ("", null, "").
    /// </summary>
    private static IStatementTransaction UpdateCodes(this IStatementTransaction transaction, IUserConfig config, IIbanAccountingPlan ibanPlan, IEnumerable<IAccountingPlanTemplate> templates)
    {
      var template = templates.GetMatchingTemplate(transaction.TemplateIdentification);

      if (template is not null)
      {
        // The custom transit account, if set, wins over the one set by UpdateAccounts.
        var transitAccount = transaction.AccountingInfo.GetTransitAccount();

        if (!string.IsNullOrWhiteSpace(transitAccount))
        {
          // SingleOrDefault throws if two template accounts share this number, so account numbers
          // must be unique within a template.
          var account = template.Accounts.SingleOrDefault(account => account.Number == transitAccount);

          if (account is not null)
          {
            var vatCode = account.VatCode;
            var analyticCode = account.AnalyticCode;

            // ibanPlan is not checked here. A non-blank MatchingRule can only have been left by
            // UpdateMatchingRule when ibanPlan was not null.
            var settings = !string.IsNullOrWhiteSpace(transaction.MatchingRule)
              ? ibanPlan.Rules.First(r => r.Title == transaction.MatchingRule).Settings as IRuleAccountingSettings
              : null;

            if (settings is not null)
            {
              if (!string.IsNullOrWhiteSpace(settings.VatCode))
              {
                vatCode = settings.VatCode;
              }

              if (!string.IsNullOrWhiteSpace(settings.AnalyticCode))
              {
                analyticCode = settings.AnalyticCode;
              }
            }

            // A VatRate on the rule is used as is. Otherwise the rate comes from the VAT timeline,
            // looked up with the custom VAT code when one is set. The code written out stays the
            // account or rule code either way.
            var rate = settings?.VatRate is not null
              ? settings.VatRate.Value
              : account.GetMatchingRate(transaction.BookingDate, template.VatCodes, transaction.AccountingInfo?.CustomVatCode.EnsureNull() ?? vatCode);

            return transaction
                 .WithCodes(vatCode, rate, analyticCode);
          }
        }
      }

      return transaction.WithCodes("", null, "");
    }

    /// <summary>
    /// Same logic as the transaction overload, but the rate timeline is read at the booking date
    /// passed in by the caller.
    /// </summary>
    private static IStatementTransactionDetail UpdateCodes(this IStatementTransactionDetail detail, IUserConfig config, IIbanAccountingPlan ibanPlan, DateTime? bookingDate, IEnumerable<IAccountingPlanTemplate> templates)
    {
      var template = templates.GetMatchingTemplate(detail.TemplateIdentification);

      if (template is not null)
      {
        var transitAccount = detail.AccountingInfo.GetTransitAccount();

        if (!string.IsNullOrWhiteSpace(transitAccount))
        {
          // Template account numbers must be unique here too, or SingleOrDefault throws.
          var account = template.Accounts.SingleOrDefault(account => account.Number == transitAccount);

          if (account is not null)
          {
            var vatCode = account.VatCode;
            var analyticCode = account.AnalyticCode;

            var settings = !string.IsNullOrWhiteSpace(detail.MatchingRule)
              ? ibanPlan.Rules.First(r => r.Title == detail.MatchingRule).Settings as IRuleAccountingSettings
              : null;

            if (settings is not null)
            {
              if (!string.IsNullOrWhiteSpace(settings.VatCode))
              {
                vatCode = settings.VatCode;
              }

              if (!string.IsNullOrWhiteSpace(settings.AnalyticCode))
              {
                analyticCode = settings.AnalyticCode;
              }
            }

            // A rule rate wins; otherwise the timeline is consulted, and a null bookingDate gives
            // a null rate.
            var rate = settings?.VatRate is not null
              ? settings.VatRate.Value
              : account.GetMatchingRate(bookingDate, template.VatCodes, detail.AccountingInfo?.CustomVatCode.EnsureNull() ?? vatCode);

            return detail
                 .WithCodes(vatCode, rate, analyticCode);
          }
        }
      }

      return detail.WithCodes("", null, "");
    }

    /// <summary>
    /// Chooses the label template in the same order as the other steps: rule first, then type.
    /// ibanPlan may be null here, so every lookup is null-conditional and ends in an empty
    /// template. IssuedCredit reads its template from the BVR plan.
    /// </summary>
    private static IStatementTransaction UpdateSynthesizedLabel(this IStatementTransaction transaction, IUserConfig config, IIbanAccountingPlan ibanPlan, IBvrAccountingPlan bvrPlan)
    {
      if (ibanPlan is not null && !string.IsNullOrWhiteSpace(transaction.MatchingRule))
      {
        var rule = ibanPlan.Rules.First(r => r.Title == transaction.MatchingRule);

        return transaction
          .SynthesizeLabel(config, (rule.Settings as IRuleAccountingSettings)?.LabelTemplate ?? "");
      }

      switch (transaction.Type)
      {
        case TransactionType.UnknownDebit:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.TransitUnknownDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.UnknownCredit:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.TransitUnknownCredits as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.IssuedDebit:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.TransitIssuedDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "");
        case TransactionType.IssuedSalaryDebit:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.TransitIssuedSalaryDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.Charges:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.Charges as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.PositiveInterests:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.PositiveInterests as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.NegativeInterests:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.NegativeInterests as IDefaultAccountingSettings)?.LabelTemplate ?? "");

        case TransactionType.CashDeposit:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.Cash as ICashAccountingSettings)?.DepositLabelTemplate ?? "");

        case TransactionType.CashWithdrawal:
          return transaction
            .SynthesizeLabel(config, (ibanPlan?.Cash as ICashAccountingSettings)?.WithdrawalLabelTemplate ?? "");

        case TransactionType.IssuedCredit:
          return transaction
            .SynthesizeLabel(config, (bvrPlan?.TransitIssuedCredits as IDefaultAccountingSettings)?.LabelTemplate ?? "");
      }

      return transaction
          .SynthesizeLabel(config, "");
    }

    /// <summary>
    /// Detail counterpart. It also passes the dates and the parent transaction's IBAN on to
    /// SynthesizeLabel.
    /// </summary>
    private static IStatementTransactionDetail UpdateSynthesizedLabel(this IStatementTransactionDetail detail, IUserConfig config, IIbanAccountingPlan ibanPlan, IBvrAccountingPlan bvrPlan, DateTime? bookingDate, DateTime? valueDate, string transactionIban)
    {
      if (ibanPlan is not null && !string.IsNullOrWhiteSpace(detail.MatchingRule))
      {
        var rule = ibanPlan.Rules.First(r => r.Title == detail.MatchingRule);

        return detail
          .SynthesizeLabel(config, (rule.Settings as IRuleAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);
      }

      switch (detail.Type)
      {
        case TransactionType.UnknownDebit:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.TransitUnknownDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.UnknownCredit:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.TransitUnknownCredits as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.IssuedDebit:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.TransitIssuedDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);
        case TransactionType.IssuedSalaryDebit:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.TransitIssuedSalaryDebits as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.Charges:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.Charges as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.PositiveInterests:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.PositiveInterests as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.NegativeInterests:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.NegativeInterests as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.CashDeposit:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.Cash as ICashAccountingSettings)?.DepositLabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.CashWithdrawal:
          return detail
            .SynthesizeLabel(config, (ibanPlan?.Cash as ICashAccountingSettings)?.WithdrawalLabelTemplate ?? "", bookingDate, valueDate, transactionIban);

        case TransactionType.IssuedCredit:
          return detail
            .SynthesizeLabel(config, (bvrPlan?.TransitIssuedCredits as IDefaultAccountingSettings)?.LabelTemplate ?? "", bookingDate, valueDate, transactionIban);
      }

      return detail
          .SynthesizeLabel(config, "", bookingDate, valueDate, transactionIban);
    }

    /// <summary>
    /// Finds the BVR account and its current plan for a detail. A detail with a BVR number needs a
    /// reference number, and the account is then matched on both. A credit without a BVR number is
    /// resolved through the BVR notifications that carry its reference number. Every other case
    /// returns (null, null).
    /// </summary>
    private static (IBvrAccount bvrAccount, IBvrAccountingPlan bvrAccountingPlan) GetBvrInfo(IUserConfig config, IEngineProvider provider, IStatementTransactionDetail detail, IEnumerable<IAccountingPlanTemplate> templates, IIbanAccount ibanAccount, IEnumerable<IBvrAccount> bvrAccounts, DateTime? bookingDate, IEnumerable<IBvrNotification> newBvrs)
    {
      if (ibanAccount != null && !string.IsNullOrWhiteSpace(detail.BvrNumber))
      {
        var referenceNumber = detail.RemittanceInformation?.ReferenceNumber;

        if (!string.IsNullOrWhiteSpace(referenceNumber))
        {
          var bvrAccount = GetBestMatchingAccount(detail.BvrNumber, detail.RemittanceInformation?.ReferenceNumber, ibanAccount, bvrAccounts);
          var currentPlan = AccountingPlansHelper.Instance.GetCurrentPlan(bookingDate, templates, bvrAccount?.AccountingPlans) as IBvrAccountingPlan;

          return (bvrAccount, currentPlan);
        }
      }
      else if (detail.IsCredit && string.IsNullOrWhiteSpace(detail.BvrNumber))
      {
        if (!string.IsNullOrWhiteSpace(detail.RemittanceInformation?.ReferenceNumber))
        {
          var bvrEngine = provider.Get<IBvrEngine>();
          var refNumber = detail.RemittanceInformation?.ReferenceNumber;
          // A non-null newBvrs, even an empty one, replaces the engine lookup entirely.
          var bvrs = newBvrs != null ? newBvrs.Where(bvr => bvr.BvrReferenceNumber == refNumber): bvrEngine.GetBvrsFromReferenceNumber(config, refNumber);

          if (bvrs.Any())
          {
            // Only the first notification with a client BVR number is used; the others are
            // ignored.
            var bvr = bvrs.Where(bvr => !string.IsNullOrWhiteSpace(bvr.ClientBvrNumber)).FirstOrDefault();

            if (bvr is not null)
            {
              var bvrAccount = GetBestMatchingAccount(bvr.ClientBvrNumber, detail.RemittanceInformation?.ReferenceNumber, ibanAccount, bvrAccounts);
              var currentPlan = AccountingPlansHelper.Instance.GetCurrentPlan(bookingDate, templates, bvrAccount?.AccountingPlans) as IBvrAccountingPlan;

              return (bvrAccount, currentPlan);
            }
          }
        }
      }

      return (null, null);
    }

    /// <summary>
    /// Transactions carry no reference number here, so no prefix is matched. With a blank
    /// BvrNumber, GetBestMatchingAccount returns the IBAN's first BVR account, if it has any.
    /// </summary>
    private static (IBvrAccount bvrAccount, IBvrAccountingPlan bvrAccountingPlan) GetBvrInfo(IStatementTransaction transaction, IEnumerable<IAccountingPlanTemplate> templates, IIbanAccount ibanAccount, IEnumerable<IBvrAccount> bvrAccounts)
    {
      if (ibanAccount != null)
      {
        var bvrAccount = GetBestMatchingAccount(transaction.BvrNumber, null, ibanAccount, bvrAccounts);
        var currentPlan = AccountingPlansHelper.Instance.GetCurrentPlan(transaction.BookingDate, templates, bvrAccount?.AccountingPlans) as IBvrAccountingPlan;

        return (bvrAccount, currentPlan);
      }

      return (null, null);
    }

    /// <summary>
    /// The first BVR account with the same QR-IBAN supplies the BVR number. Without one, or with a
    /// blank number, the transaction is returned unchanged.
    /// </summary>
    private static IStatementTransaction WithBvrNumberFromQrIban(this IStatementTransaction transaction, IEnumerable<IBvrAccount> bvrAccounts)
    {
      if (!string.IsNullOrWhiteSpace(transaction.QrIban))
      {
        var accountBvrNumber = bvrAccounts.FirstOrDefault(account => account.QrIban == transaction.QrIban)?.BvrNumber;

        if (!string.IsNullOrWhiteSpace(accountBvrNumber))
        {
          return transaction.WithBvrNumber(accountBvrNumber);
        }
      }

      return transaction;
    }

    /// <summary>
    /// Among the BVR accounts sharing the detail's QR-IBAN, the one whose reference format prefix
    /// equals the reference's prefix is preferred. Otherwise the first of them is used.
    /// </summary>
    private static IStatementTransactionDetail WithBvrNumberFromQrIban(this IStatementTransactionDetail detail, IEnumerable<IBvrAccount> bvrAccounts)
    {
      if (!string.IsNullOrWhiteSpace(detail.QrIban))
      {
        var prefix = BvrsHelper.Instance.ExtractPrefix(detail.RemittanceInformation?.ReferenceNumber);

        var accounts = bvrAccounts
          .Where(bvrAccount => bvrAccount.QrIban == detail.QrIban)
          .ToList();

        // A blank prefix filters out every account, so the fallback to the first account applies.
        var account = accounts
          .Where(bvrAccount => !string.IsNullOrWhiteSpace(prefix) && bvrAccount.ReferenceFormat.Prefix == prefix)
          .ToList()
          .FirstOrDefault() ?? accounts.FirstOrDefault();

        var accountBvrNumber = account?.BvrNumber;

        if (!string.IsNullOrWhiteSpace(accountBvrNumber))
        {
          return detail.WithBvrNumber(accountBvrNumber);
        }
      }

      return detail;
    }

    /// <summary>
    /// A transaction with details is returned without validation, because each of its details is
    /// validated on its own.
    /// </summary>
    private static IStatementTransaction Validate(this IStatementTransaction transaction, IUserConfig config, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, IEnumerable<IAccountingPlanTemplate> templates)
    {
      if (transaction.Details == null || !transaction.Details.Any())
      {
        var validator = InterfaceProvider.Provide<IStatementValidator>();

        return transaction.WithValidation(validator.ValidateTransaction(config, transaction, ibanAccount, ibanPlan, bvrAccount, bvrPlan, templates));
      }

      return transaction;
    }

    /// <summary>
    /// Every detail that reaches this step is validated; the earlier Pending check is the only
    /// gate.
    /// </summary>
    private static IStatementTransactionDetail Validate(this IStatementTransactionDetail detail, IUserConfig config, string transactionIban, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, DateTime? bookingDate, DateTime? valueDate, IEnumerable<IAccountingPlanTemplate> templates)
    {
      var validator = InterfaceProvider.Provide<IStatementValidator>();

      return detail.WithValidation(validator.ValidateDetail(config, detail, transactionIban, ibanAccount, ibanPlan, bvrAccount, bvrPlan, bookingDate, valueDate, templates));
    }

    /// <summary>
    /// Extracts the bill number from a reference. A 16-character reference gives its first 7
    /// characters. A 27-character reference with a standard format gives characters 7 to 13. Any
    /// other reference uses the format's 1-based inclusive positions: start 5 and end 11 give
    /// Substring(4, 7). These positions must lie within the reference, or Substring throws.
    /// </summary>
    private static string GetBillNumber(string referenceNumber, IBvrReferenceFormat referenceFormat)
    {
      if (referenceNumber.Length == 16)
      {
        return referenceNumber.Substring(0, 7);
      }

      if (referenceNumber.Length == 27)
      {
        if (!referenceFormat.IsCustom)
        {
          return referenceNumber.Substring(6, 7);
        }
      }

      return referenceNumber.Substring(referenceFormat.BillPositionStart - 1, referenceFormat.BillPositionEnd - referenceFormat.BillPositionStart + 1);
    }

    /// <summary>
    /// Looks only at BVR accounts linked to the IBAN account. Among those with the given BVR
    /// number, the one whose prefix matches the reference is preferred, then the first of them.
    /// </summary>
    private static IBvrAccount GetBestMatchingAccount(string bvrNumber, string referenceNumber, IIbanAccount ibanAccount, IEnumerable<IBvrAccount> bvrAccounts)
    {
      if (ibanAccount != null)
      {
        var prefix = BvrsHelper.Instance.ExtractPrefix(referenceNumber);

        var accountsWithIban = bvrAccounts
          .Where(account => account.IbanAccountId == ibanAccount.Identification)
          .ToList();

        var accountsWithBvrNumber = accountsWithIban
          .Where(account => account.BvrNumber == bvrNumber)
          .ToList();

        var account = accountsWithBvrNumber
          .Where(account => account.ReferenceFormat.Prefix == prefix)
          .ToList()
          .FirstOrDefault() ?? accountsWithBvrNumber.FirstOrDefault();

        // A given BVR number with no linked account yields null rather than some other account.
        // Only a blank BVR number falls back to the IBAN's first BVR account.
        if (account == null)
        {
          if (!string.IsNullOrWhiteSpace(bvrNumber))
          {
            return null;
          }

          account = accountsWithIban.FirstOrDefault();
        }

        return account;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Looks up a template by identification, unlike the date-based lookup in
    /// AccountingPlansHelper. A blank identification gives null, and so do blank codes in
    /// UpdateCodes.
    /// </summary>
    private static IAccountingPlanTemplate GetMatchingTemplate(this IEnumerable<IAccountingPlanTemplate> templates, string templateIdentification)
    {
      if (string.IsNullOrWhiteSpace(templateIdentification))
      {
        return null;
      }

      return templates.FirstOrDefault(template => template.Identification == templateIdentification);
    }

    /// <summary>
    /// Returns the VAT rate in force at the booking date. The code used is the custom one if set,
    /// else the account's own. The result is null when there is no code, no booking date, or no VAT
    /// code with that value.
    /// </summary>
    private static decimal? GetMatchingRate(this IAccountingAccount accountingAccount, DateTime? bookingDate, IEnumerable<IVatCode> vatCodes, string customVatCode = null)
    {
      var vatCode = !string.IsNullOrWhiteSpace(customVatCode) ? customVatCode : accountingAccount.VatCode;

      if (!string.IsNullOrWhiteSpace(vatCode) && bookingDate.HasValue)
      {
        // SingleOrDefault throws if two VAT codes share this code.
        var timelineVatCode = vatCodes.Ensure().SingleOrDefault(_vatCode => _vatCode.Code == vatCode);

        if (timelineVatCode is not null)
        {
          // The first entry whose expiration lies after the booking date wins, so entries must be
          // in ascending expiration order. Example: entries A (expires E1) and B (no expiration).
          // A booking before E1 gets A. One on or after E1 matches nothing, so Last gives B. The
          // timeline must not be empty, or Last throws.
          return (timelineVatCode.Rate.Timeline.FirstOrDefault(timeRate => timeRate.ExpirationDate.HasValue && bookingDate.Value.CompareTo(timeRate.ExpirationDate.Value) < 0)
            ?? timelineVatCode.Rate.Timeline.Last()).Rate;
        }
      }

      return null;
    }

    /// <summary>
    /// A non-blank custom transit account takes precedence over the computed one; a null
    /// AccountingInfo gives null.
    /// </summary>
    private static string GetTransitAccount(this IAccountingInfo accountingInfo)
    {
      return !string.IsNullOrWhiteSpace(accountingInfo?.CustomTransitAccount) ? accountingInfo?.CustomTransitAccount : accountingInfo?.TransitAccount;
    }

    /// <summary>
    /// Maps an ignore flag to ExcludedIgnored, otherwise to Accounted.
    /// </summary>
    private static IStatementTransaction WithUpdatedManagement(this IStatementTransaction transaction, bool ignore)
    {
      return ignore
        ? transaction.WithManagement(TransactionManagement.ExcludedIgnored)
        : transaction.WithManagement(TransactionManagement.Accounted);
    }

    private static IStatementTransactionDetail WithUpdatedManagement(this IStatementTransactionDetail detail, bool ignore)
    {
      return ignore
        ? detail.WithManagement(TransactionManagement.ExcludedIgnored)
        : detail.WithManagement(TransactionManagement.Accounted);
    }

    /// <summary>
    /// When bank transaction codes are present, they alone decide, and only the exact triple
    /// PMNT/RCDT/VCOM counts. Without codes, the additional information is checked for "bvr" or
    /// "esr" in any letter case.
    /// </summary>
    private static bool IsGroupedBvr(this IBankTransactionCodes transactionCodes, string additionalInformation)
    {
      if (transactionCodes is not null)
      {
        return transactionCodes.Domain == "PMNT" && transactionCodes.Family == "RCDT" && transactionCodes.SubFamily == "VCOM";
      }

      var information = additionalInformation?.ToLowerInvariant();

      return (information?.Contains("bvr")).ToValue() == true || (information?.Contains("esr")).ToValue() == true;
    }

    /// <summary>
    /// Anchored at both ends: any single character, then 7 to 9 digits captured as group 1. It is
    /// shared by all calls as one static instance.
    /// </summary>
    private static readonly Regex GroupNumberPattern = new Regex("^.([0-9]{7,9})$");
  }
}
