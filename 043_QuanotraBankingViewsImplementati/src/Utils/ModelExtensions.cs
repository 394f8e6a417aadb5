using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Views.Implementation.Utils;

/// <summary>
/// Each Print builds an anonymous object and lets the global LiteDB mapper turn it into a document.
/// The anonymous property names become the document's field names, so renaming one changes the
/// stored or shown shape.
/// </summary>
internal static class ModelExtensions
{
    /// <summary>Converts an <see cref="IAddress" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="address">The source <see cref="IAddress" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IAddress address)
    {
        // Every member is read through `?.`, so a null address still gives a document, with every
        // field null, instead of throwing.
        return BsonMapper.Global.ToDocument(new
        {
            StreetName = address?.StreetName,
            BuildingNumber = address?.BuildingNumber,
            Postcode = address?.Postcode,
            PostalBox = address?.PostalBox,
            TownName = address?.TownName,
            Country = address?.Country,
            Unstructured = address?.Unstructured?.SplitOnNewLine()
        });
    }

    /// <summary>Converts an <see cref="IFinancialInstitution" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="institution">The source <see cref="IFinancialInstitution" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IFinancialInstitution institution)
    {
        // The nested address goes through its own Print, so a missing address becomes a null field
        // rather than an empty document.
        return BsonMapper.Global.ToDocument(new
        {
            Name = institution?.Name,
            Bic = institution?.Bic,
            BankCode = institution?.BankCode,
            BankCodeType = institution?.BankCodeType,
            Address = institution?.Address?.Print()
        });
    }

    /// <summary>Converts an <see cref="IAccountingPlan" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="plan">The source <see cref="IAccountingPlan" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue? Print(this IAccountingPlan plan)
    {
        // A null plan gives a null Type, so no case matches and the method returns null instead of
        // a document. An unlisted plan type also returns null.
        switch (plan?.Type)
        {
            // The Iban and Bvr shapes have different fields, so Type is written into both
            // documents to tell which shape a reader is looking at.
            case BankAccountType.Iban:
                // Reaching this case means Type was read, so plan is not null here. That is why
                // plan.TemplateIdentification below needs no null check.
                var ibanPlan = plan as IIbanAccountingPlan;

                return BsonMapper.Global.ToDocument(new
                {
                    Id = plan.TemplateIdentification,
                    Type = plan.Type,
                    Assets = ibanPlan.Assets?.Print(),
                    Cash = ibanPlan.Cash?.Print(),
                    TransitUnknownDebits = ibanPlan.TransitUnknownDebits?.Print(),
                    TransitUnknownCredits = ibanPlan.TransitUnknownCredits?.Print(),
                    TransitIssuedDebits = ibanPlan.TransitIssuedDebits?.Print(),
                    TransitIssuedSalaryDebits = ibanPlan.TransitIssuedSalaryDebits?.Print(),
                    Charges = ibanPlan.Charges?.Print(),
                    PositiveInterests = ibanPlan.PositiveInterests?.Print(),
                    NegativeInterests = ibanPlan.NegativeInterests?.Print(),
                    Rules = ibanPlan.Rules.Print()
                });

            case BankAccountType.Bvr:
                var bvrPlan = plan as IBvrAccountingPlan;

                return BsonMapper.Global.ToDocument(new
                {
                    Id = plan.TemplateIdentification,
                    Type = plan.Type,
                    TransitIssuedCredits = bvrPlan.TransitIssuedCredits?.Print()
                });
        }

        return null;
    }

    /// <summary>Converts an <see cref="IAccountingPlanTemplateConfiguration" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="configuration">The source <see cref="IAccountingPlanTemplateConfiguration" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue? Print(this IAccountingPlanTemplateConfiguration configuration)
    {
        // A null configuration gives a document whose three flags are all null.
        return BsonMapper.Global.ToDocument(new { VatHandled = configuration?.VatHandled, AnalyticHandled = configuration?.AnalyticHandled, IsTdfn = configuration?.IsTdfn });
    }

    /// <summary>Converts an <see cref="IAccountingAccount" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="accountingAccount">The source <see cref="IAccountingAccount" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IAccountingAccount accountingAccount)
    {
        return BsonMapper.Global.ToDocument(new
        {
            Number = accountingAccount?.Number,
            Currency = accountingAccount?.Currency,
            Category = accountingAccount?.Category,
            Names = accountingAccount?.Names,
            VatCode = accountingAccount?.VatCode,
            AnalyticCode = accountingAccount?.AnalyticCode
        });
    }

    /// <summary>Converts an <see cref="IVatRate" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="vatRate">The source <see cref="IVatRate" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IVatRate vatRate)
    {
        return BsonMapper.Global.ToDocument(new
        {
            Timeline = vatRate?.Timeline?.Select(timeRate => new { Rate = (double)timeRate.Rate, ExpirationDate = timeRate.ExpirationDate?.Print() }),
            IsTdfn = vatRate?.IsTdfn.ToValue()
        });
    }

    /// <summary>Converts an <see cref="IVatCode" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="vatCode">The source <see cref="IVatCode" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IVatCode vatCode)
    {
        return BsonMapper.Global.ToDocument(new { Code = vatCode?.Code, Name = vatCode?.Name, Rate = vatCode?.Rate?.Print() });
    }

    /// <summary>Converts an <see cref="IAnalyticCode" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="analyticCode">The source <see cref="IAnalyticCode" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IAnalyticCode analyticCode)
    {
        return BsonMapper.Global.ToDocument(new { Code = analyticCode?.Code, Names = analyticCode?.Names });
    }

    /// <summary>Converts an <see cref="IAccountingPeriod" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="period">The source <see cref="IAccountingPeriod" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IAccountingPeriod period)
    {
        return BsonMapper.Global.ToDocument(new { Number = period?.Number, Name = period?.Name, StartDate = period?.StartDate?.Print() });
    }

    /// <summary>Converts an <see cref="IForeignCurrency" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="foreignCurrency">The source <see cref="IForeignCurrency" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IForeignCurrency foreignCurrency)
    {
        // The exchange rate becomes null when the currency is null. Otherwise it is stored as a
        // double.
        return BsonMapper.Global.ToDocument(new { Name = foreignCurrency?.Name, ExchangeRate = (double?)foreignCurrency?.ExchangeRate });
    }

    /// <summary>Converts an <see cref="IAccount" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="account">The source <see cref="IAccount" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IAccount account)
    {
        return BsonMapper.Global.ToDocument(new { Iban = account?.Iban, Number = account?.Number });
    }

    /// <summary>Converts an <see cref="IParty" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="party">The source <see cref="IParty" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IParty party)
    {
        // A party's address, bank and account are each nested documents built by their own Print
        // methods. Any that are missing appear as null fields.
        return BsonMapper.Global.ToDocument(new { Name = party?.Name, Address = party?.Address?.Print(), FinancialInstitution = party?.FinancialInstitution?.Print(), Account = party?.Account?.Print() });
    }

    /// <summary>Converts an <see cref="IBvrReferenceFormat" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="refFormat">The source <see cref="IBvrReferenceFormat" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IBvrReferenceFormat refFormat)
    {
        // Position fields are copied as they are, and nothing here checks that start and end are
        // in order.
        return BsonMapper.Global.ToDocument(new
        {
            Prefix = refFormat?.Prefix,
            ReferenceNumberSize = refFormat?.ReferenceNumberSize,
            IsCustom = refFormat?.IsCustom,
            BillPositionStart = refFormat?.BillPositionStart,
            BillPositionEnd = refFormat?.BillPositionEnd,
            ClientPositionStart = refFormat?.ClientPositionStart,
            ClientPositionEnd = refFormat?.ClientPositionEnd,
            RecallPosition = refFormat?.RecallPosition
        });
    }

    /// <summary>Converts an <see cref="IAccountingSettings" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="accountingSettings">The source <see cref="IAccountingSettings" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue? Print(this IAccountingSettings accountingSettings)
    {
        // A null settings object, or a Type not listed below, falls through to return null. Each
        // case writes its own field set, and Type is always included so the shape can be
        // identified.
        switch (accountingSettings?.Type)
        {
            case AccountingSettingsType.Default:
                // The cast uses `as`, so every field below keeps `?.` and gives null when the
                // object does not implement the matching interface.
                var defaultSettings = accountingSettings as IDefaultAccountingSettings;

                return BsonMapper.Global.ToDocument(new
                {
                    AccountNumber = defaultSettings?.AccountNumber,
                    Type = defaultSettings?.Type,
                    Ignore = defaultSettings?.Ignore,
                    LabelTemplate = defaultSettings?.LabelTemplate
                });

            case AccountingSettingsType.Cash:
                var cashSettings = accountingSettings as ICashAccountingSettings;

                return BsonMapper.Global.ToDocument(new
                {
                    AccountNumber = cashSettings?.AccountNumber,
                    Type = cashSettings?.Type,
                    DepositIgnore = cashSettings?.DepositIgnore,
                    WithdrawalIgnore = cashSettings?.WithdrawalIgnore,
                    DepositLabelTemplate = cashSettings?.DepositLabelTemplate,
                    WithdrawalLabelTemplate = cashSettings?.WithdrawalLabelTemplate
                });

            case AccountingSettingsType.Assets:
                var assetsSettings = accountingSettings as IAssetsAccountingSettings;

                return BsonMapper.Global.ToDocument(new { AccountNumber = assetsSettings?.AccountNumber, Type = assetsSettings?.Type });

            case AccountingSettingsType.Rule:
                var ruleSettings = accountingSettings as IRuleAccountingSettings;

                return BsonMapper.Global.ToDocument(new
                {
                    AccountNumber = ruleSettings?.AccountNumber,
                    Type = ruleSettings?.Type,
                    Ignore = ruleSettings?.Ignore,
                    LabelTemplate = ruleSettings?.LabelTemplate,
                    VatCode = ruleSettings?.VatCode,
                    VatRate = (double?)ruleSettings?.VatRate,
                    AnalyticCode = ruleSettings?.AnalyticCode
                });
        }

        return null;
    }

    /// <summary>
    /// Each rule's Settings and Matcher are converted through their own Print methods, and become
    /// null when absent.
    /// </summary>
    public static IEnumerable<BsonValue> Print(this IEnumerable<ITransactionRule> rules)
    {
        return
        (
            from rule in rules.Ensure()
            select BsonMapper.Global.ToDocument(new { Title = rule.Title, Settings = rule.Settings?.Print(), Matcher = rule.Matcher?.Print() })
        ).ToList();
    }

    /// <summary>
    /// Matchers form a tree. A node prints its sub-matchers by calling this method again, so the
    /// document nests as deep as the tree. A leaf ends the recursion.
    /// </summary>
    public static BsonValue? Print(this ITransactionRuleMatcher matcher)
    {
        switch (matcher?.Type)
        {
            case RuleMatcherType.Node:
                var nodeMatcher = matcher as ITransactionRuleMatcherNode;

                return BsonMapper.Global.ToDocument(new
                {
                    Type = nodeMatcher.Type,
                    LogicOperator = nodeMatcher.LogicOperator,
                    SubMatchers =
                    (
                        from submatcher in nodeMatcher.SubMatchers.Ensure()
                        select submatcher.Print()
                    ).ToList()
                });

            case RuleMatcherType.Leaf:
                var leafMatcher = matcher as ITransactionRuleMatcherLeaf;

                return BsonMapper.Global.ToDocument(new { Type = leafMatcher.Type, FieldName = leafMatcher.FieldName, Predicate = leafMatcher.Predicate, Value = leafMatcher.Value });
        }
        return null;
    }

    public static IEnumerable<BsonValue> Print(this IEnumerable<IValidationReportMessage> messages)
    {
        // Unlike the rules list, this query has no Ensure call, so it enumerates messages
        // directly.
        return
        (
            from msg in messages
            select BsonMapper.Global.ToDocument(new { FieldName = msg.FieldName, Code = msg.Code, AdditionalInfo = msg.AdditionalInfo })
        ).ToList();
    }

    /// <summary>Converts an <see cref="IValidationReport" /> instance to a <see cref="BsonValue" />.</summary>
    /// <param name="report">The source <see cref="IValidationReport" />.</param>
    /// <returns>An equivalent <see cref="BsonValue" />.</returns>
    public static BsonValue Print(this IValidationReport report)
    {
        // Null warnings or errors print as null fields rather than empty lists, because of the
        // `?.` before Print.
        return BsonMapper.Global.ToDocument(new { Warnings = report?.Warnings?.Print(), Errors = report?.Errors?.Print() });
    }
}
