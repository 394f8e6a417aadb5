/*
 * Holds per-kind salary counts as optional integer children of a SalaryCounters element and
 * recomputes them from a list of salaries. Update picks the salary-to-counter tag pairs valid for
 * this model's version, counts salaries by their root tag, and writes every counter of that
 * version, zeros included. The version filtering is done once per version and cached in a static
 * dictionary shared by all instances. OrderedSdTags lists the counter tags in a fixed order for
 * the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    public class SalaryCounters : SdModel
    {
        public SalaryCounters(XElement element)
            : base(element)
        {
        }

        public SalaryCounters(XElement element, BrirelioVersion version)
            : base(element, version)
        {
        }

        public int? NumberOfAhvAvsSalaryTags
        {
            // A missing counter element reads as null rather than zero; the int? conversion throws
            // FormatException on non-numeric text.
            get { return (int?)Element(SdTag.NumberOfAhvAvsSalaryTags); }
            private set { SetValue(SdTag.NumberOfAhvAvsSalaryTags, value); }
        }

        public int? NumberOfUvgLaaSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfUvgLaaSalaryTags); }
            private set { SetValue(SdTag.NumberOfUvgLaaSalaryTags, value); }
        }

        public int? NumberOfUvgzLaacSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfUvgzLaacSalaryTags); }
            private set { SetValue(SdTag.NumberOfUvgzLaacSalaryTags, value); }
        }
        
        public int? NumberOfKtgAmcSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfKtgAmcSalaryTags); }
            private set { SetValue(SdTag.NumberOfKtgAmcSalaryTags, value); }
        }

        public int? NumberOfBvgLppSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfBvgLppSalaryTags); }
            private set { SetValue(SdTag.NumberOfBvgLppSalaryTags, value); }
        }

        public int? NumberOfFakCafSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfFakCafSalaryTags); }
            private set { SetValue(SdTag.NumberOfFakCafSalaryTags, value); }
        }

        public int? NumberOfTaxAnnuityTags
        {
            get { return (int?)Element(SdTag.NumberOfTaxAnnuityTags); }
            private set { SetValue(SdTag.NumberOfTaxAnnuityTags, value); }
        }

        public int? NumberOfTaxSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfTaxSalaryTags); }
            private set { SetValue(SdTag.NumberOfTaxSalaryTags, value); }
        }

        public int? NumberOfStatisticSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfStatisticSalaryTags); }
            private set { SetValue(SdTag.NumberOfStatisticSalaryTags, value); }
        }

        public int? NumberOfTaxAtSourceSalaryTags
        {
            get { return (int?)Element(SdTag.NumberOfTaxAtSourceSalaryTags); }
            private set { SetValue(SdTag.NumberOfTaxAtSourceSalaryTags, value); }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.SalaryCounters;
            }
        }

        /// <summary>
        /// Lists all ten counter tags regardless of version, in the same order as the properties
        /// above.
        /// </summary>
        protected override IEnumerable<SdTag> OrderedSdTags
        {
            get
            {
                yield return SdTag.NumberOfAhvAvsSalaryTags;
                yield return SdTag.NumberOfUvgLaaSalaryTags;
                yield return SdTag.NumberOfUvgzLaacSalaryTags;
                yield return SdTag.NumberOfKtgAmcSalaryTags;
                yield return SdTag.NumberOfBvgLppSalaryTags;
                yield return SdTag.NumberOfFakCafSalaryTags;
                yield return SdTag.NumberOfTaxAnnuityTags;
                yield return SdTag.NumberOfTaxSalaryTags;
                yield return SdTag.NumberOfStatisticSalaryTags;
                yield return SdTag.NumberOfTaxAtSourceSalaryTags;
            }
        }

        /// <summary>
        /// Each salary's RootSdTag decides which counter it feeds.
        /// </summary>
        internal void Update(IEnumerable<ISalary> salaries)
        {
            var tagsMap = GetSalaryToCounterTagsMap(Version);
            // Only consider salaries that should be counted.
            var salariesToCount = salaries.Where(salary => tagsMap.ContainsKey(salary.RootSdTag));

            // Every counter of the version starts at zero, so counters with no matching salaries
            // are still written as 0.
            var countsBySdTag = tagsMap.Keys.ToDictionary(tag => tag, _ => 0);

            // Example: salaries with root tags AhvAvsSalary, AhvAvsSalary and TaxSalary give an
            // AhvAvs count of 2 and a tax salary count of 1, provided both tags are in this
            // version's map. All other counters stay at 0.
            foreach (var salary in salariesToCount)
                countsBySdTag[salary.RootSdTag] = countsBySdTag[salary.RootSdTag] + 1;

            // Counter tags for salary kinds the version lacks are not in the map, so they are not
            // written.
            foreach (var salaryTag in tagsMap.Keys)
            {
                var counterTag = tagsMap[salaryTag];
                SetValue(counterTag, countsBySdTag[salaryTag]);
            }
        }

        private static IDictionary<SdTag, SdTag> GetSalaryToCounterTagsMap(BrirelioVersion version)
        {
            IDictionary<SdTag, SdTag> map;
            // A version's map is built on its first request, and later calls for the same version
            // reuse the cached one.
            if (!versionedSalaryToCounterTagsMap.TryGetValue(version, out map))
            {
                // Get all salary/counter pairs that affect a given version and convert back to
                // a salary => counter mapping.
                map = versionedSalaryToCounterTagsMap[version] = unversionedSalaryToCounterTagsMap
                    .Where(kv => kv.Key.HasVersion(version))
                    .ToDictionary(kv => kv.Key, kv => kv.Value);
            }

            return map;
        }

        /// <summary>
        /// Cache of filtered maps keyed by version, shared by all instances and filled lazily by
        /// GetSalaryToCounterTagsMap.
        /// </summary>
        private static readonly IDictionary<BrirelioVersion, IDictionary<SdTag, SdTag>> versionedSalaryToCounterTagsMap =
            new Dictionary<BrirelioVersion, IDictionary<SdTag, SdTag>>();
        /// <summary>
        /// Full table mapping salary tags to counter tags. A pair is used for a version only when
        /// HasVersion on the salary tag returns true for that version.
        /// </summary>
        private static readonly IDictionary<SdTag, SdTag> unversionedSalaryToCounterTagsMap =
            new Dictionary<SdTag, SdTag>
            {
                {SdTag.AhvAvsSalary, SdTag.NumberOfAhvAvsSalaryTags},
                {SdTag.UvgLaaSalary, SdTag.NumberOfUvgLaaSalaryTags},
                {SdTag.UvgzLaacSalary, SdTag.NumberOfUvgzLaacSalaryTags},
                {SdTag.KtgAmcSalary, SdTag.NumberOfKtgAmcSalaryTags},
                {SdTag.BvgLppSalary, SdTag.NumberOfBvgLppSalaryTags},
                {SdTag.FakCafSalary, SdTag.NumberOfFakCafSalaryTags},
                {SdTag.TaxAtSourceSalary, SdTag.NumberOfTaxAtSourceSalaryTags},
                {SdTag.TaxAnnuity, SdTag.NumberOfTaxAnnuityTags},
                {SdTag.TaxSalary, SdTag.NumberOfTaxSalaryTags},
                {SdTag.StatisticSalary, SdTag.NumberOfStatisticSalaryTags},
            };
    }
}
