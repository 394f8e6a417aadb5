/*
 * Turns a set of accounting plan files into plan templates, collecting the files that fail as
 * errors instead of stopping. Parse hands each file to ParseFile, which splits it into lines,
 * reads the header, locales and dates, and then pulls one section at a time. Each section yields
 * pairs of a key string and a built model object. The key strings are joined with the header
 * values and hashed into the plan's hash. Order matters: foreign currencies are read before
 * accounts because account currencies are resolved against them, and VAT rates are read before VAT
 * codes because codes are matched to those rates.
 */
namespace Quanotra.Banking.Business.Implementation.AccountingPlan.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Quanotra.Banking.Base;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Base.Crypto;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Base.Utils;
    using Quanotra.Banking.Business.Implementation.Utils;
    using Quanotra.Banking.Business.Utils;
    using Quanotra.Banking.Model.Account;
    using Quanotra.Banking.Model.Account.Factories;
    using Quanotra.Banking.Storage.Log;

    using static AccountingPlan.Parsers.PlanExtensions;

    internal class PlanParser
    {
        /// <summary>
        /// Returns every plan that parsed and, alongside it, one error entry for each file that
        /// threw at any point while being parsed.
        /// </summary>
        public IParsingResult<IAccountingPlanTemplate> Parse(IUserConfig config, IEnumerable<IFile> files, Action<double> onProgression)
        {
            List<IAccountingPlanTemplate> plans = new List<IAccountingPlanTemplate>();
            List<IParsingFileError> ignoredFiles = new List<IParsingFileError>();

            files.Progress(onProgression, (file) =>
            {
                try
                {
                    // ParseFile runs before anything is appended, so a file that throws adds
                    // nothing to plans and only shows up in ignoredFiles.
                    plans = plans.Concat(new List<IAccountingPlanTemplate>() { ParseFile(config, file) }).ToList();
                }
                catch (Exception ex)
                {
                    // Any exception, whatever its cause, is reported as Invalid.
                    ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));

                    // The file name, the full exception message and the stack trace go to the log
                    // as three separate lines.
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::AccountingPlan - File {0} does not have a valid crp format and is ignored", new object[] { file.FileName });
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex.GetFullMessage());
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex.StackTrace);
                }
            });

            return new ParsingResult<IAccountingPlanTemplate>(plans, ignoredFiles);
        }

        /// <summary>
        /// Builds one template from one file. Any exception thrown here, such as a parse failure, a
        /// missing currency key or a too-short file name, reaches Parse and marks the file Invalid.
        /// </summary>
        private IAccountingPlanTemplate ParseFile(IUserConfig config, IFile file)
        {
            var accountingPlanFactory = InterfaceProvider.Provide<IAccountingPlanTemplateFactory>();
            var hashEncoder = InterfaceProvider.Provide<IHashEncoder>();
            var document = file.ToLines();

            // The name follows the first 32 characters of the file name
            var name = file.FileName.Substring(32);

            var header = document.ExtractHeader();
            var locales = document.ExtractLocales();
            var configuration = header.ExtractConfiguration();
            var (from, to) = header.ExtractDates();

            var fromString = from.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            var toString = to.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

            // The cache key has the form "<first 32 characters of the file
            // name>-dd.MM.yyyy-dd.MM.yyyy", using the start and end dates of the plan.
            var cacheKey = string.Join("-", new string[] { file.FileName.Substring(0, 32), fromString, toString });

            var foreignCurrencies = this.ExtractForeignCurrencies(document);
            // The main currency is chosen from the header, with the list of foreign currencies
            // supplied as input.
            var mainCurrencyName = header.ExtractMainCurrency(foreignCurrencies.Select((info) => info.Value).ToList());

            var accounts = this.ExtractAccounts(document, locales, mainCurrencyName, foreignCurrencies);
            var accountsList = accounts.Select(info => info.Item2).ToList();

            var vatRates = this.ExtractVatRates(document);
            var vatRatesList = vatRates.Select(info => info.Item2).ToList();

            var vatCodes = this.ExtractVatCodes(document, vatRatesList, configuration.IsTdfn);
            var vatCodesList = vatCodes.Select(info => info.Item2).ToList();

            var analyticCodes = this.ExtractAnalyticCodes(document, locales);
            var analyticCodesList = analyticCodes.Select(info => info.Item2).ToList();

            var periods = this.ExtractPeriods(document);
            var periodsList = periods.Select(info => info.Item2).ToList();

            // The plan hash input is the name with directory separators removed, the three
            // configuration flags, both dates in invariant default format, the main currency, the
            // foreign currency names, and then the key strings of every section. Accounts add
            // their own hash to their key, so category and currency changes also reach the plan
            // hash.
            var hashComponents = new List<string>()
            {
                name.Replace(Path.DirectorySeparatorChar.ToString(), ""),
                configuration?.VatHandled.ToString(CultureInfo.InvariantCulture) ?? "",
                configuration?.AnalyticHandled.ToString(CultureInfo.InvariantCulture) ?? "",
                configuration?.IsTdfn.ToString(CultureInfo.InvariantCulture) ?? "",
                from.ToString(CultureInfo.InvariantCulture),
                to.ToString(CultureInfo.InvariantCulture),
                mainCurrencyName,
            }
            .Concat(foreignCurrencies.Select((info) => info.Value.Name).ToList())
            .Concat(accounts.Select((info) => info.Item1 + info.Item2.Hash).ToList())
            .Concat(vatRates.Select((info) => info.Item1).ToList())
            .Concat(vatCodes.Select((info) => info.Item1).ToList())
            .Concat(analyticCodes.Select((info) => info.Item1).ToList())
            .Concat(periods.Select((info) => info.Item1).ToList());

            // The parts are concatenated with no separator before being passed to EncodeWithMD5.
            var hashComponent = string.Concat(hashComponents);

            var hash = hashEncoder.EncodeWithMD5(hashComponent);

            return accountingPlanFactory.Create(cacheKey, from, to, mainCurrencyName, foreignCurrencies.Select((info) => info.Value).ToList(), configuration, accountsList, vatRatesList, vatCodesList, analyticCodesList, periodsList, name, hash);
        }

        /// <summary>
        /// Standard and TDFN rate lines are read from two separate sections. A rate is dropped when
        /// every entry in its timeline is zero. A line with no rates is dropped as well, since All
        /// is true on an empty timeline.
        /// </summary>
        private IEnumerable<Tuple<string, IVatRate>> ExtractVatRates(IEnumerable<string> doc)
            => doc.ExtractSection("VATRATES").Select(line => ExtractSingleVatRate(line, false))
                .Concat(doc.ExtractSection("VATRATESTDFN").Select(line => ExtractSingleVatRate(line, true)))
                .Where((vatRate) => !vatRate.Item2.Timeline.All((timeRate) => timeRate.Rate == 0.0m))
                .ToList();

        /// <summary>
        /// Each tab-separated non-blank cell becomes one time rate with no expiration date. The
        /// cells must parse as invariant decimals, otherwise the whole file fails.
        /// </summary>
        private Tuple<string, IVatRate> ExtractSingleVatRate(string line, bool isTdfn)
        {
            var vatRateFactory = InterfaceProvider.Provide<IVatRateFactory>();
            var timeRateFactory = InterfaceProvider.Provide<ITimeRateFactory>();

            // The timeline is a deferred query, so it is evaluated again each time it is
            // enumerated, both here and inside the factory.
            var timeline = line
                .Split('\t')
                .Where((rate) => !string.IsNullOrWhiteSpace(rate))
                .Select(rate => timeRateFactory.Create(decimal.Parse(rate, CultureInfo.InvariantCulture), null));

            // The key is the rate values joined with no separator, prefixed with "tdfn" for TDFN
            // lines. For example, the cells "7.7" and "8.1" give "7.78.1", or "tdfn7.78.1" for a
            // TDFN line.
            return new Tuple<string, IVatRate>(((isTdfn ? "tdfn" : "") + string.Join("", timeline.Select((timeRate) => timeRate.Rate.ToString(CultureInfo.InvariantCulture) + timeRate.ExpirationDate?.ToString(CultureInfo.InvariantCulture) ?? ""))), vatRateFactory.Create(timeline, isTdfn));
        }

        /// <summary>
        /// Collects the distinct non-blank BOUCLE values from every COMPTES entry, including
        /// entries that would themselves be rejected. Accounts whose number appears in this list
        /// are excluded later.
        /// </summary>
        private IEnumerable<string> ExtractBouclementAccounts(IEnumerable<string> doc)
            => doc
            .ExtractSection("COMPTES")
            .ExtractEntries()
            .Select(account => account.ExtractValue("BOUCLE"))
            .Where(boucle => !string.IsNullOrWhiteSpace(boucle))
            .Distinct()
            .ToList();

        /// <summary>
        /// Accounts that pass IsAccountValid become pairs. The key is number, locale names, VAT
        /// code and analytic code. The account carries its own hash.
        /// </summary>
        private IEnumerable<Tuple<string, IAccountingAccount>> ExtractAccounts(IEnumerable<string> doc, IDictionary<string, string> locales, string mainCurrency, IDictionary<string, IForeignCurrency> foreignCurrencies)
        {
            var accountFactory = InterfaceProvider.Provide<IAccountingAccountFactory>();
            var encoder = InterfaceProvider.Provide<IHashEncoder>();

            var bouclementAccounts = this.ExtractBouclementAccounts(doc);

            return doc
            .ExtractSection("COMPTES")
            .ExtractEntries()
            .Where(account => this.IsAccountValid(account, bouclementAccounts))
            .Select((account) =>
            {
                var number = account.ExtractValue("NUM");
                // A missing VAT code or analytic value becomes an empty string, so it adds nothing
                // to the key or the hash.
                var vatCode = account.ExtractValue("VATCODE") ?? "";
                var analytic = account.ExtractValue("ANALYT") ?? "";
                var category = this.ExtractCategory(account);
                var names = account.ExtractNames(locales);
                var currency = this.ExtractCurrency(account, mainCurrency, foreignCurrencies);

                // The account hash covers number, VAT code, analytic code, category, currency and
                // the name values. Name keys are not included, unlike in the tuple key.
                var hashComponents = new List<string>()
                {
                    number,
                    vatCode,
                    analytic,
                    category.ToString(),
                    currency,
                }
                .Concat(names
                    .Select(name => name.Value).ToList());

                var hashComponent = string.Concat(hashComponents);

                var hash = encoder.EncodeWithMD5(hashComponent);

                return new Tuple<string, IAccountingAccount>(number + string.Join("", names.Select(name => name.Key + name.Value)) + vatCode + analytic, accountFactory.Create(number, category, names, vatCode, analytic, currency, hash));
            })
            .ToList();
        }

        /// <summary>
        /// The dictionary is keyed by NUM. A duplicate or missing NUM among valid entries makes
        /// ToDictionary throw, which rejects the file.
        /// </summary>
        private IDictionary<string, IForeignCurrency> ExtractForeignCurrencies(IEnumerable<string> doc)
        {
            var factory = InterfaceProvider.Provide<IForeignCurrencyFactory>();

            return doc
                .ExtractSection("CURRENCIES")
                .ExtractEntries()
                .Where(currency => this.IsForeignCurrencyValid(currency))
                .ToDictionary(currency => currency.ExtractValue("NUM"), currency => factory.Create(currency.ExtractValue("NAME"), decimal.Parse(currency.ExtractValue("COURS"), CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Every named entry in TVACODES becomes a code bound to a registered rate, or to a new
        /// single-entry rate when none matches.
        /// </summary>
        private IEnumerable<Tuple<string, IVatCode>> ExtractVatCodes(IEnumerable<string> doc, IEnumerable<IVatRate> vatRates, bool tdfn)
        {
            var vatCodeFactory = InterfaceProvider.Provide<IVatCodeFactory>();

            return doc
            .ExtractSection("TVACODES")
            .ExtractEntries()
            .Where(vat => this.IsVatCodeValid(vat, tdfn))
            .Select((vat) =>
            {
                var name = vat.ExtractValue("NAME");
                var comment = vat.ExtractValue("COMMENT");
                var rate = vat.ExtractValue("TAUX");
                var tdfnValue = vat.ExtractValue("TDFN");
                // A VAT code counts as TDFN only when its TDFN value is exactly "1"; any other
                // value or absence means standard.
                var vatCodeRate = this.GetMatchingRate(rate, vatRates, tdfnValue == "1");

                // The key is name, comment and the matched rate's timeline values, so two codes
                // that resolve to the same rate differ only by name and comment.
                return new Tuple<string, IVatCode>(name + comment + string.Join("", vatCodeRate.Timeline.Select((timeRate) => timeRate.Rate.ToString(CultureInfo.InvariantCulture) + timeRate.ExpirationDate?.ToString(CultureInfo.InvariantCulture) ?? "")), vatCodeFactory.Create(name, comment, vatCodeRate));
            })
            .ToList();
        }

        private IEnumerable<Tuple<string, IAnalyticCode>> ExtractAnalyticCodes(IEnumerable<string> doc, IDictionary<string, string> locales)
        {
            var analyticFactory = InterfaceProvider.Provide<IAnalyticCodeFactory>();

            return doc
            .ExtractSection("CENTERS")
            .ExtractEntries()
            .Where(analytic => this.IsAnalyticValid(analytic))
            .Select((analytic) =>
            {
                // The key is the number followed by each locale key and name pair.
                var number = analytic.ExtractValue("NUMBER");
                var names = analytic.ExtractNames(locales);

                return new Tuple<string, IAnalyticCode>(number + string.Join("", names.Select((name) => name.Key + name.Value)), analyticFactory.Create(number, names));
            })
            .ToList();
        }

        private IEnumerable<Tuple<string, IAccountingPeriod>> ExtractPeriods(IEnumerable<string> doc)
        {
            var periodFactory = InterfaceProvider.Provide<IAccountingPeriodFactory>();

            return doc
            .ExtractSection("PERIODES")
            .ExtractEntries()
            .Where(period => this.IsPeriodValid(period))
            .Select((period) =>
            {
                var number = period.ExtractValue("NUM");
                var name = period.ExtractValue("NAME");
                var startDatestring = period.ExtractValue("STARTDATE");

                // The start date is optional. When it is present it must match dd.MM.yyyy exactly,
                // or ParseExact throws and the file is rejected.
                DateTime? startDate = null;

                if (!string.IsNullOrWhiteSpace(startDatestring))
                {
                    startDate = DateTime.ParseExact(startDatestring, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                }

                // The key uses the raw start date text, so a blank start date adds only whitespace
                // or nothing.
                return new Tuple<string, IAccountingPeriod>(number + name + startDatestring, periodFactory.Create(number, name, startDate));
            })
            .ToList();
        }

        /// <summary>
        /// An account is kept only if its NAME is not blank, its STATUS is exactly the string "0",
        /// and its NUM is not a BOUCLE target of any account.
        /// </summary>
        private bool IsAccountValid(IEnumerable<string> account, IEnumerable<string> bouclementAccounts)
        {
            if (string.IsNullOrWhiteSpace(account.ExtractValue("NAME")))
            {
                return false;
            }

            if (account.ExtractValue("STATUS") != "0")
            {
                return false;
            }

            var number = account.ExtractValue("NUM");

            if (bouclementAccounts.Contains(number))
            {
                return false;
            }

            return true;
        }

        private bool IsVatCodeValid(IEnumerable<string> vat, bool tdfn)
        {
            if (string.IsNullOrWhiteSpace(vat.ExtractValue("NAME")))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entries whose NUMBER is blank or equals "$$$" are skipped.
        /// </summary>
        private bool IsAnalyticValid(IEnumerable<string> analytic)
        {
            var number = analytic.ExtractValue("NUMBER");

            if (string.IsNullOrWhiteSpace(number) || number == "$$$")
            {
                return false;
            }

            return true;
        }

        private bool IsPeriodValid(IEnumerable<string> period)
        {
            var number = period.ExtractValue("NUM");

            if (string.IsNullOrWhiteSpace(number))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The check allows only digits and a decimal point. A sign, thousands separator or
        /// exponent makes the currency entry invalid, so it is left out of the dictionary.
        /// </summary>
        private bool IsForeignCurrencyValid(IEnumerable<string> foreignCurrency)
        {
            var value = foreignCurrency.ExtractValue("COURS");

            if (string.IsNullOrWhiteSpace(value) || !decimal.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var _))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// CAT must be an integer, or the file fails. The bit checks run in order Assets,
        /// Liabilities, Charges, Products, Fortune, and the first set bit decides. For example, a
        /// value with both the Assets and Charges bits set gives Assets.
        /// </summary>
        private AccountingAccountCategory ExtractCategory(IEnumerable<string> account)
        {
            var category = int.Parse(account.ExtractValue("CAT"), CultureInfo.InvariantCulture);

            if (category.BitSet(1))
            {
                return AccountingAccountCategory.Assets;
            }
            else if (category.BitSet(2))
            {
                return AccountingAccountCategory.Liabilities;
            }
            else if (category.BitSet(3))
            {
                return AccountingAccountCategory.Charges;
            }
            else if (category.BitSet(4))
            {
                return AccountingAccountCategory.Products;
            }
            else if (category.BitSet(5))
            {
                return AccountingAccountCategory.Fortune;
            }

            return AccountingAccountCategory.None;
        }

        /// <summary>
        /// A blank CURRENCY or "0" means the main currency. Any other value must be a key of the
        /// foreign currency dictionary, otherwise the indexer throws and the file is rejected.
        /// </summary>
        private string ExtractCurrency(IEnumerable<string> account, string mainCurrency, IDictionary<string, IForeignCurrency> foreignCurrencies)
        {
            var currency = account.ExtractValue("CURRENCY");

            if (!string.IsNullOrWhiteSpace(currency) && currency != "0")
            {
                return foreignCurrencies[currency]?.Name;
            }

            return mainCurrency;
        }

        /// <summary>
        /// A blank TAUX means a rate of zero. The first registered rate with the same TDFN flag
        /// whose timeline contains the value anywhere is reused. For example, TAUX "8.1" matches a
        /// standard rate with timeline 7.7, 8.1.
        /// </summary>
        private IVatRate GetMatchingRate(string rate, IEnumerable<IVatRate> registeredRates, bool isVatCodeTdfn)
        {
            var rateDec = !string.IsNullOrWhiteSpace(rate) ? decimal.Parse(rate, CultureInfo.InvariantCulture) : 0.0m;

            var vatRate = registeredRates.Where(rateItem => rateItem.IsTdfn.ToValue() == isVatCodeTdfn).FirstOrDefault((rateItem) => rateItem.Timeline.Any((timeRate) => timeRate.Rate == rateDec));

            // No registered rate matched, so a new rate is built with a single entry at that value
            // and no expiration date. All-zero rates were filtered out earlier, so a zero TAUX
            // usually ends up here.
            if (vatRate == null)
            {
                var vatRateFactory = InterfaceProvider.Provide<IVatRateFactory>();
                var timeRateFactory = InterfaceProvider.Provide<ITimeRateFactory>();

                return vatRateFactory.Create(
                    new List<ITimeRate>() { timeRateFactory.Create(rateDec, null) },
                    isVatCodeTdfn
                );
            }

            return vatRate;
        }
    }
}
