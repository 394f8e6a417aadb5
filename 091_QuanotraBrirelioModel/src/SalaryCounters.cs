using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Holds the number of salary declarations per recipient kind, kept in the fixed element order
    /// the message expects.
    /// </summary>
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

        /// <summary>
        /// Each counter is null when its element is absent, and a non-numeric element makes the
        /// cast throw.
        /// </summary>
        public int? NumberOfAhvAvsSalaryTags
        {
            get { return (int?)Element(SdTag.MsgAhvAvsAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgAhvAvsAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfUvgLaaSalaryTags
        {
            get { return (int?)Element(SdTag.MsgUvgLaaAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgUvgLaaAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfUvgzLaacSalaryTags
        {
            get { return (int?)Element(SdTag.MsgUvgzLaacAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgUvgzLaacAnzahlLohndeklarationen, value); }
        }
        
        public int? NumberOfKtgAmcSalaryTags
        {
            get { return (int?)Element(SdTag.MsgKtgAmcAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgKtgAmcAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfBvgLppSalaryTags
        {
            get { return (int?)Element(SdTag.MsgBvgLppAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgBvgLppAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfFakCafSalaryTags
        {
            get { return (int?)Element(SdTag.MsgFakCafAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgFakCafAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfTaxAnnuityTags
        {
            get { return (int?)Element(SdTag.MsgTaxJahrrentenAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgTaxJahrrentenAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfTaxSalaryTags
        {
            get { return (int?)Element(SdTag.MsgTaxQsAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgTaxQsAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfStatisticSalaryTags
        {
            get { return (int?)Element(SdTag.MsgStatistikQsAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgStatistikQsAnzahlLohndeklarationen, value); }
        }

        public int? NumberOfTaxAtSourceSalaryTags
        {
            get { return (int?)Element(SdTag.MsgCantaxQsAnzahlLohndeklarationen); }
            private set { SetValue(SdTag.MsgCantaxQsAnzahlLohndeklarationen, value); }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.MsgRtSalaryCounters;
            }
        }

        /// <summary>
        /// Counter elements are written in this order, whatever order they are set in.
        /// </summary>
        protected override IEnumerable<SdTag> OrderedSdTags
        {
            get
            {
                yield return SdTag.MsgAhvAvsAnzahlLohndeklarationen;
                yield return SdTag.MsgUvgLaaAnzahlLohndeklarationen;
                yield return SdTag.MsgUvgzLaacAnzahlLohndeklarationen;
                yield return SdTag.MsgKtgAmcAnzahlLohndeklarationen;
                yield return SdTag.MsgBvgLppAnzahlLohndeklarationen;
                yield return SdTag.MsgFakCafAnzahlLohndeklarationen;
                yield return SdTag.MsgTaxJahrrentenAnzahlLohndeklarationen;
                yield return SdTag.MsgTaxQsAnzahlLohndeklarationen;
                yield return SdTag.MsgStatistikQsAnzahlLohndeklarationen;
                yield return SdTag.MsgCantaxQsAnzahlLohndeklarationen;
            }
        }

        /// <summary>
        /// Recomputes every counter valid for this version from the given salaries; counters for
        /// kinds with no salaries are written as zero, not removed.
        /// </summary>
        internal void Update(IEnumerable<ISalary> salaries)
        {
            var tagsMap = GetSalaryToCounterTagsMap(Version);
            // Only consider salaries that should be counted.
            var salariesToCount = salaries.Where(salary => tagsMap.ContainsKey(salary.RootSdTag));

            // Seeding every key with zero makes each valid counter present after the update, even
            // for an empty salary list.
            var countsBySdTag = tagsMap.Keys.ToDictionary(tag => tag, _ => 0);

            // For example three AHV salaries and one tax salary give AHV 3, tax 1 and zero for all
            // other counters of the version.
            foreach (var salary in salariesToCount)
                countsBySdTag[salary.RootSdTag] = countsBySdTag[salary.RootSdTag] + 1;

            foreach (var salaryTag in tagsMap.Keys)
            {
                var counterTag = tagsMap[salaryTag];
                SetValue(counterTag, countsBySdTag[salaryTag]);
            }
        }

        /// <summary>
        /// Builds the salary-to-counter map for a version once and caches it, keeping only salary
        /// tags that exist in that version.
        /// </summary>
        private static IDictionary<SdTag, SdTag> GetSalaryToCounterTagsMap(BrirelioVersion version)
        {
            IDictionary<SdTag, SdTag> map;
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
        /// Shared across instances and filled lazily without locking.
        /// </summary>
        private static readonly IDictionary<BrirelioVersion, IDictionary<SdTag, SdTag>> versionedSalaryToCounterTagsMap =
            new Dictionary<BrirelioVersion, IDictionary<SdTag, SdTag>>();
        /// <summary>
        /// Counter tags not listed here, such as those of unknown salary kinds, are never touched
        /// by an update.
        /// </summary>
        private static readonly IDictionary<SdTag, SdTag> unversionedSalaryToCounterTagsMap =
            new Dictionary<SdTag, SdTag>
            {
                {SdTag.MsgLohndeklarationAhvAvs, SdTag.MsgAhvAvsAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationUvgLaa, SdTag.MsgUvgLaaAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationUvgzLaac, SdTag.MsgUvgzLaacAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationKtgAmc, SdTag.MsgKtgAmcAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationBvgLpp, SdTag.MsgBvgLppAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationFakCaf, SdTag.MsgFakCafAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationCantaxAusgangTeleinlieferung, SdTag.MsgCantaxQsAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationTaxJahrrenten, SdTag.MsgTaxJahrrentenAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationTax, SdTag.MsgTaxQsAnzahlLohndeklarationen},
                {SdTag.MsgLohndeklarationStatistik, SdTag.MsgStatistikQsAnzahlLohndeklarationen},
            };
    }
}
