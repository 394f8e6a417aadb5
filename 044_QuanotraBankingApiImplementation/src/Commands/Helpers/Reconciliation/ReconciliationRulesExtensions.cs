/*
 * Assigns a reconciliation rule to a statement transaction or one of its details by testing the
 * account plan's rules in order and recording the title of the first rule whose matcher tree
 * accepts the item's fields. Both public entry points turn their item into the same list of fields
 * and pass it to the private rule loop. That loop first rewrites a top-level Or matcher so that
 * its direction leaf becomes mandatory. The matcher tree is then walked recursively: nodes combine
 * their children with short-circuit And or Or, and leaves pick one field and compare it as a
 * string, a decimal or a boolean. String comparisons go through an optional finance
 * canonicalization, then through a normalization that folds case, tabs and newlines.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation
{
    internal static class ReconciliationRulesExtensions
    {
        public static IStatementTransaction IdentifyMatchingRule
            (
               this IStatementTransaction transaction,
               IUserConfig config,
               IIbanAccountingPlan ibanPlan
            )
        {
            // At transaction level the reference, counterparty and communication are passed as
            // null, so leaf criteria on those fields see an empty value. Contains, IsEqualTo and the
            // regular expression then fail, and IsEmpty succeeds.
            return transaction.WithMatchingRule
                (
                    IdentifyMatchingRule
                    (
                       ibanPlan.Rules,
                       config,
                       transaction.IsCredit,
                       transaction.TotalAmount?.Amount,
                       transaction.TotalAmount?.Currency,
                       null,
                       null,
                       null,
                       null,
                       null,
                       transaction.AdditionalInformation
                    )
                );
        }

        /// <summary>
        /// The detail overload supplies every field, including reference number, counterparty and
        /// communication. Only at this level can leaves on those fields succeed with a non-empty
        /// value.
        /// </summary>
        public static IStatementTransactionDetail IdentifyMatchingRule
            (
               this IStatementTransactionDetail detail,
               IUserConfig config,
               IIbanAccountingPlan ibanPlan
            )
        {
            return detail.WithMatchingRule
                (
                    IdentifyMatchingRule
                    (
                       ibanPlan.Rules,
                       config,
                       detail.IsCredit,
                       detail.Amount?.Amount,
                       detail.Amount?.Currency,
                       detail.RemittanceInformation?.ReferenceNumber,
                       detail.CounterParty?.Name,
                       detail.CounterParty?.Address,
                       detail.CounterParty?.Account,
                       detail.RemittanceInformation?.Communication,
                       detail.AdditionalInformation
                    )
                );
        }


        /// <summary>
        /// Returns the Title of the first rule, in the enumeration order of rules, whose rewritten
        /// matcher accepts the fields. Once a rule matches, the later rules are not evaluated, so
        /// the order of rules decides which rule wins. With no rules or no match the result is the
        /// empty string, so callers always get a non-null title.
        /// </summary>
        private static string IdentifyMatchingRule
            (
                this IEnumerable<ITransactionRule> rules,
                IUserConfig config,
                bool isCredit,
                decimal? amount,
                string? currency,
                string? referenceNumber,
                string? partyName,
                IAddress? partyAddress,
                IAccount? partyAccount,
                string? communication,
                string? additionalInformation
            )
        {

            //  Case 0: No rule defined: matching rule is empty
            if (rules.Ensure().Any())
            {
                foreach (ITransactionRule rule in rules)
                {
                    // The rewrite runs for each rule on each call and builds new nodes through the
                    // factory. It never assigns back to rule.Matcher. Only the top-level node is
                    // rewritten, so nested Or nodes keep their shape.
                    if (rule.Matcher.FixSingleCriteriaOption().Matches
                        (
                           isCredit,
                           amount,
                           currency,
                           referenceNumber,
                           partyName,
                           partyAddress,
                           partyAccount,
                           communication,
                           additionalInformation
                        ))
                    {
                        return rule.Title;
                    }
                }
            }

            return "";
        }

        private static bool Matches
            (
                this ITransactionRuleMatcher matcher,
                bool isCredit,
                decimal? amount,
                string? currency,
                string? referenceNumber,
                string? partyName,
                IAddress? partyAddress,
                IAccount? partyAccount,
                string? communication,
                string? additionalInformation
            )
        {
            // Dispatches on the declared Type, not on the runtime type. An unknown type throws
            // NotSupportedException, which propagates out of IdentifyMatchingRule and stops the
            // evaluation of all remaining rules.
            switch (matcher.Type)
            {
                case RuleMatcherType.Node:
                    return (matcher as ITransactionRuleMatcherNode).Matches
                        (
                           isCredit,
                           amount,
                           currency,
                           referenceNumber,
                           partyName,
                           partyAddress,
                           partyAccount,
                           communication,
                           additionalInformation
                        );

                case RuleMatcherType.Leaf:
                    return (matcher as ITransactionRuleMatcherLeaf).Matches
                        (
                           isCredit,
                           amount,
                           currency,
                           referenceNumber,
                           partyName,
                           partyAddress,
                           partyAccount,
                           communication,
                           additionalInformation
                        );

                default:
                    throw new NotSupportedException($"Matcher of type {matcher.Type} is not supported");
            }
        }

        private static bool Matches
            (
                this ITransactionRuleMatcherNode matcher,
                bool isCredit,
                decimal? amount,
                string? currency,
                string? referenceNumber,
                string? partyName,
                IAddress? partyAddress,
                IAccount? partyAccount,
                string? communication,
                string? additionalInformation
            )
        {
            switch (matcher.LogicOperator)
            {
                // And stops at the first child that fails, so later children are never evaluated,
                // and neither are any exceptions they would raise, such as an invalid regex or an
                // unparsable boolean. A node with no children yields false, not the vacuous true.
                case RuleMatcherOperator.And:
                    if (matcher.SubMatchers.Ensure().Any())
                    {
                        foreach (ITransactionRuleMatcher subMatcher in matcher.SubMatchers)
                        {
                            if (!Matches
                                (
                                    subMatcher,
                                    isCredit,
                                    amount,
                                    currency,
                                    referenceNumber,
                                    partyName,
                                    partyAddress,
                                    partyAccount,
                                    communication,
                                    additionalInformation
                                ))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                    else
                    {
                        //  This case is never expected to happen
                        return false;
                    }

                // Or stops at the first child that succeeds. An empty child list yields false.
                // This is also what an Or made only of a direction leaf turns into after
                // FixSingleCriteriaOption.
                case RuleMatcherOperator.Or:
                    if (matcher.SubMatchers.Ensure().Any())
                    {
                        foreach (ITransactionRuleMatcher subMatcher in matcher.SubMatchers)
                        {
                            if (Matches
                                (
                                    subMatcher,
                                    isCredit,
                                    amount,
                                    currency,
                                    referenceNumber,
                                    partyName,
                                    partyAddress,
                                    partyAccount,
                                    communication,
                                    additionalInformation
                                ))
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        //  This case is never expected to happen
                        return false;
                    }

                default:
                    throw new NotSupportedException($"Logic operator {matcher.LogicOperator} is not supported");
            }
        }

        /// <summary>
        /// Each field uses one kind of comparison: Amount compares decimals, IsCredit compares
        /// booleans, and every other field compares strings. A predicate that the chosen comparer
        /// does not handle throws NotSupportedException, for example IsGreaterThan on a string
        /// field or Contains on Amount.
        /// </summary>
        private static bool Matches
            (
                this ITransactionRuleMatcherLeaf matcher,
                bool isCredit,
                decimal? amount,
                string? currency,
                string? referenceNumber,
                string? partyName,
                IAddress? partyAddress,
                IAccount? partyAccount,
                string? communication,
                string? additionalInformation
            )
        {
            switch (matcher.FieldName)
            {
                case RuleMatcherFieldName.AdditionalInformation:
                    return matcher.MatchString(additionalInformation);

                case RuleMatcherFieldName.Amount:
                    return matcher.MatchDecimal(amount);

                case RuleMatcherFieldName.Communication:
                    return matcher.MatchString(communication);

                case RuleMatcherFieldName.Currency:
                    return matcher.MatchString(currency);

                case RuleMatcherFieldName.IsCredit:
                    return matcher.MatchBool(isCredit);

                // The IBAN is compared after both sides pass through the IBAN canonicalizer, and
                // the plain account number is compared without one. The leaf matches if either
                // comparison holds. With DoesNotContain, a null IBAN fails, but a number that
                // lacks the text still makes the leaf succeed.
                case RuleMatcherFieldName.OtherPartyAccount:
                    return
                        matcher.MatchString(partyAccount?.Iban, InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils()) ||
                        matcher.MatchString(partyAccount?.Number);

                case RuleMatcherFieldName.OtherPartyName:
                    // Name and prettified address are joined with a space. The space left by a
                    // missing name or address is trimmed, so with neither the value is empty.
                    return matcher.MatchString
                        (
                            $"{partyName ?? ""} {partyAddress.Prettify(partyName)}".Trim(' ')
                        );

                // Both the field and the rule value are canonicalized with the reference-number
                // utility, so the comparison is made on canonical forms rather than on the raw
                // text.
                case RuleMatcherFieldName.ReferenceNumber:
                    return matcher.MatchString(referenceNumber, InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateReferenceNumberUtils());

                default:
                    throw new NotSupportedException($"Field {matcher.FieldName} is not supported");
            }
        }

        /// <summary>
        /// Every predicate except IsEmpty returns false for a null or empty value. This includes
        /// DoesNotContain and IsDifferentThan, so a missing field never satisfies a negated criterion.
        /// </summary>
        private static bool MatchString
            (
                this ITransactionRuleMatcherLeaf matcher,
                string? value,
                IFinanceUtils? financeUtils = null
            )
        {
            //  Canonicalize the 2 values if a utility class was provided
            string valueToMatch1 = financeUtils != null ? financeUtils.Canonicalize(value) : value;
            // The rule's Value goes through the same utility as the field value, so both sides
            // share one canonical form before CanonicalizeForMatch folds their case and
            // whitespace.
            string valueToMatch2 = financeUtils != null ? financeUtils.Canonicalize(matcher.Value) : matcher.Value;

            switch (matcher.Predicate)
            {
                // Without a finance utility, an empty rule value makes Contains succeed for any
                // non-empty field, because every string contains the empty string.
                case RuleMatcherPredicate.Contains:
                    return !string.IsNullOrEmpty(valueToMatch1) && valueToMatch1.CanonicalizeForMatch().Contains(valueToMatch2.CanonicalizeForMatch());

                case RuleMatcherPredicate.DoesNotContain:
                    return !string.IsNullOrEmpty(valueToMatch1) && !valueToMatch1.CanonicalizeForMatch().Contains(valueToMatch2.CanonicalizeForMatch());

                case RuleMatcherPredicate.IsEqualTo:
                    return !string.IsNullOrEmpty(valueToMatch1) && valueToMatch1.CanonicalizeForMatch() == valueToMatch2.CanonicalizeForMatch();

                case RuleMatcherPredicate.IsDifferentThan:
                    return !string.IsNullOrEmpty(valueToMatch1) && valueToMatch1.CanonicalizeForMatch() != valueToMatch2.CanonicalizeForMatch();

                // The Regex is built from the raw rule value and tested against the raw field
                // value, so neither canonicalization nor case folding applies here, and any
                // case-insensitivity has to be written into the pattern. Only the emptiness check
                // uses the canonicalized value. An invalid pattern makes the Regex constructor
                // throw ArgumentException.
                case RuleMatcherPredicate.Matches:
                    return !string.IsNullOrEmpty(valueToMatch1) && new Regex(matcher.Value).IsMatch(value);

                // IsEmpty tests the canonicalized value. If the finance utility returns null or an
                // empty string, the field counts as empty.
                case RuleMatcherPredicate.IsEmpty:
                    return string.IsNullOrEmpty(valueToMatch1);

                default:
                    throw new NotSupportedException($"Predicate {matcher.Predicate} is not supported for field {matcher.FieldName}");
            }
        }
        private static bool MatchBool
            (
                this ITransactionRuleMatcherLeaf matcher,
                bool? value
            )
        {
            // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace,
            // and throws FormatException for anything else. This happens before the predicate is
            // checked, so IsEmpty also needs a valid Value.
            bool valueToMatch = bool.Parse(matcher.Value);

            switch (matcher.Predicate)
            {
                case RuleMatcherPredicate.IsEqualTo:
                    return value != null && value == valueToMatch;

                case RuleMatcherPredicate.IsDifferentThan:
                    return value != null && value != valueToMatch;

                // The only caller passes the non-nullable isCredit, so IsEmpty never succeeds for
                // the direction field.
                case RuleMatcherPredicate.IsEmpty:
                    return value == null;

                default:
                    throw new NotSupportedException($"Predicate {matcher.Predicate} is not supported for field {matcher.FieldName}");
            }
        }
        private static bool MatchDecimal
            (
                this ITransactionRuleMatcherLeaf matcher,
                decimal? value
            )
        {
            decimal valueToMatch;

            try
            {
                // Commas are turned into dots before invariant parsing, so "12,50" and "12.50"
                // both give 12.50. A value with a comma as thousands separator, such as
                // "1,000.50", becomes "1.000.50" and fails to parse.
                valueToMatch = decimal.Parse(matcher.Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // A null or unparsable rule value makes the leaf false for every predicate,
                // IsEmpty included, instead of throwing, because the catch also covers the
                // NullReferenceException that Replace raises on null.
                return false;
            }

            switch (matcher.Predicate)
            {
                case RuleMatcherPredicate.IsEqualTo:
                    return value != null && value.Value == valueToMatch;

                case RuleMatcherPredicate.IsDifferentThan:
                    return value != null && value.Value != valueToMatch;

                case RuleMatcherPredicate.IsGreaterThan:
                    return value != null && value > valueToMatch;

                case RuleMatcherPredicate.IsGreaterOrEqualThan:
                    return value != null && value >= valueToMatch;

                case RuleMatcherPredicate.IsLessThan:
                    return value != null && value < valueToMatch;

                case RuleMatcherPredicate.IsLessOrEqualThan:
                    return value != null && value <= valueToMatch;

                case RuleMatcherPredicate.IsEmpty:
                    return value == null;

                default:
                    throw new NotSupportedException($"Predicate {matcher.Predicate} is not supported for field {matcher.FieldName}");
            }
        }

        /// <summary>
        /// Null becomes the empty string. Outer spaces are trimmed, newlines are unified, and
        /// newlines and tabs become spaces. The text is then lowercased invariantly and passed to
        /// RemoveDiacritics. Trimming happens before the replacements, so "abc\n" becomes "abc "
        /// with a trailing space. Inner runs of spaces are not collapsed, so "a  b" does not equal
        /// "a b".
        /// </summary>
        private static string CanonicalizeForMatch(this string? text)
            => text?.Trim(' ')
                .CanonicalizeNewLines()
                .Replace("\n", " ")
                .Replace("\t", " ")
                .ToLowerInvariant()
                .RemoveDiacritics() ?? "";

        /// <summary>
        /// An Or node is rewritten as IsCredit AND (Or of the other criteria), so the direction
        /// criterion always applies. And nodes, leaves and an Or node with no direct direction
        /// leaf are returned unchanged.
        /// </summary>
        private static ITransactionRuleMatcher FixSingleCriteriaOption(this ITransactionRuleMatcher matcher)
        {
            if (matcher.Type == RuleMatcherType.Node)
            {
                ITransactionRuleMatcherNode node = matcher as ITransactionRuleMatcherNode;

                if (node.LogicOperator == RuleMatcherOperator.Or)
                {
                    ITransactionRuleMatcherFactory ruleMatcherFactory = InterfaceProvider.Provide<ITransactionRuleMatcherFactory>();

                    //  Assume there's only one leaf concerning direction, just like the user interface
                    //  is supposed to limit the number of direction criteria to 1
                    ITransactionRuleMatcher subMatcherDirection = node.SubMatchers
                        .SingleOrDefault(_matcher => _matcher.Type == RuleMatcherType.Leaf && (_matcher as ITransactionRuleMatcherLeaf).FieldName == RuleMatcherFieldName.IsCredit);

                    // An Or without a direct IsCredit child is used as is, including an Or whose
                    // direction leaf sits inside a nested node. Two or more direct IsCredit leaves
                    // make SingleOrDefault throw InvalidOperationException.
                    if (subMatcherDirection == null)
                    {
                        return matcher;
                    }

                    List<ITransactionRuleMatcher> otherSubMatchers = node.SubMatchers
                        .Where(_matcher => _matcher.Type != RuleMatcherType.Leaf || (_matcher as ITransactionRuleMatcherLeaf).FieldName != RuleMatcherFieldName.IsCredit)
                        .ToList();

                    // Example: Or(IsCredit = true, Communication contains "rent", Amount > 100)
                    // becomes And(IsCredit = true, Or(Communication contains "rent", Amount >
                    // 100)), so a debit mentioning "rent" no longer matches. If the direction leaf
                    // was the only child, the inner Or is empty, and the rule can never match.
                    return ruleMatcherFactory.CreateNode(RuleMatcherOperator.And, new List<ITransactionRuleMatcher>
                    {
                        subMatcherDirection,
                        ruleMatcherFactory.CreateNode(RuleMatcherOperator.Or, otherSubMatchers)
                    });
                }
            }

            return matcher;
        }
    }
}
