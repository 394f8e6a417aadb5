/*
 * Classifies salary XML elements by their SdTag and keeps counter elements in step with them.
 * Three static tables map salary tags to distributor tags, salary-total tags to distributor tags,
 * and salary tags to counter tags. UpdateSalaryCounters narrows the counter table to tags defined
 * for the document's version, counts matching elements by name, and writes each count into the
 * matching counter child of the given root.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio
{
	public static class XmlSalaryExtensions
	{
		/// <summary>
		/// Tags that IsSalary and SalaryGroups treat as salary groups.
		/// </summary>
		static readonly HashSet<SdTag> salaryGroupTags = new HashSet<SdTag>
			{
				SdTag.Fak_Salary,
				SdTag.Fak_SalaryGross,
				SdTag.Fak_SalaryGrossTaxCorrection,
				SdTag.Fak_GeneralSalary,
				SdTag.Als_Salary,
				SdTag.Als_GeneralSalary,
				SdTag.Qst_PayrollSalary,
				SdTag.Qst_PaymentSalary,
				SdTag.Qsz_Payment,
			};

		/// <summary>
		/// Qst_Payment and Qst_AdditionalPayment share Qst_PaymentTotal, so this map cannot be
		/// inverted.
		/// </summary>
		public static readonly IDictionary<SdTag, SdTag> salaryToDistributor = new Dictionary<SdTag, SdTag>
		{
			{ SdTag.Fak_General, SdTag.Fak_GeneralDistributor },
			{ SdTag.Fak_GrossTaxCorrection, SdTag.Fak_GrossTaxCorrectionDistributor },
			{ SdTag.Fak_NetTaxCorrection, SdTag.Fak_NetTaxCorrectionDistributor },
			{ SdTag.Als_General, SdTag.Als_GeneralDistributor },
			{ SdTag.Als_Recipient, SdTag.Als_SalaryTotal },
			{ SdTag.Qst_General, SdTag.Qst_MonthDistributor },
			{ SdTag.Qst_Payroll, SdTag.Qst_SourceLiabilityDistributor },
			{ SdTag.Qst_Payment, SdTag.Qst_PaymentTotal },
			{ SdTag.Qst_AdditionalPayment, SdTag.Qst_PaymentTotal },
			{ SdTag.Qsz_General, SdTag.Qsz_SalaryPeriod },
		};

		public static readonly IDictionary<SdTag, SdTag> salaryTotalToDistributor = new Dictionary<SdTag, SdTag>
		{
			{ SdTag.Fak_GeneralTotal, SdTag.Fak_GeneralDistributor },
			{ SdTag.Fak_GrossTaxCorrectionTotal, SdTag.Fak_GrossTaxCorrectionDistributor },
			{ SdTag.Fak_NetTaxCorrectionTotal, SdTag.Fak_NetTaxCorrectionDistributor },
			{ SdTag.Als_GeneralTotal, SdTag.Als_GeneralDistributor },
			{ SdTag.Qst_MonthTotal, SdTag.Qst_MonthDistributor },
			{ SdTag.Qst_SourceLiabilityTotal, SdTag.Qst_SourceLiabilityDistributor },
		};

		/// <summary>
		/// Keys are the salary elements counted by UpdateSalaryCounters; unlike the distributor
		/// map, the two payment tags each get their own counter.
		/// </summary>
		public static readonly IDictionary<SdTag, SdTag> salaryToCounter = new Dictionary<SdTag, SdTag>()
		{
			{ SdTag.Fak_General, SdTag.Fak_GeneralTotal_Counter },
			{ SdTag.Fak_GrossTaxCorrection, SdTag.Fak_GrossTaxCorrectionTotal_Counter },
			{ SdTag.Fak_NetTaxCorrection, SdTag.Fak_NetTaxCorrectionTotal_Counter },
			{ SdTag.Als_General, SdTag.Als_GeneralTotal_Counter },
			{ SdTag.Als_Recipient, SdTag.Als_SalaryTotal_Counter },
			{ SdTag.Qst_General, SdTag.Qst_MonthTotal_Counter },
			{ SdTag.Qst_AdditionalPayment, SdTag.Qst_AdditionalPayment_Counter },
			{ SdTag.Qst_Payroll, SdTag.Qst_SourceLiabilityTotal_Counter },
			{ SdTag.Qst_Payment, SdTag.Qst_PaymentTotal_Counter },
			{ SdTag.Qsz_General, SdTag.Qsz_SalaryPeriod_Counter },
		};

		public static bool IsSalary(this XElement element)
		{
			return element.Name.IsSalary();
		}

		public static bool IsSalary(this XName name)
		{
			// A name without a known tag gives null and so counts as not a salary.
			var tag = name.SdTag();
			return tag != null && salaryGroupTags.Contains(tag.Value);
		}

		public static SdTag? SalaryToDistributor(this XName salary)
		{
			var tag = salary.SdTag();
			SdTag distributorTag;
			// Null is returned both for unknown names and for tags absent from the table.
			if (tag != null && salaryToDistributor.TryGetValue(tag.Value, out distributorTag))
			{
				return distributorTag;
			}

			return null;
		}

		public static SdTag? SalaryTotalToDistributor(this XName salaryTotal)
		{
			var tag = salaryTotal.SdTag();
			SdTag distributorTag;
			if (tag != null && salaryTotalToDistributor.TryGetValue(tag.Value, out distributorTag))
			{
				return distributorTag;
			}

			return null;
		}

		public static IEnumerable<XElement> SalaryGroups(this IEnumerable<XElement> elements)
		{
			// Each element's tag is computed once and carried along, so the filter does not repeat
			// the lookup.
			return elements.Select(e => new { e, tag = e.Name.SdTag() })
				.Where(e => e.tag != null && salaryGroupTags.Contains(e.tag.Value))
				.Select(e => e.e);
		}

		public static void UpdateSalaryCounters(this IEnumerable<XElement> salaryElementCandidates, XElement salaryCountersRoot)
		{
			var version = XmlNamespaces.Version(salaryCountersRoot);
			// Only tags that exist in this version are turned into XNames; this local table
			// shadows the static field.
			var salaryToCounter = XmlSalaryExtensions.salaryToCounter
				.Where(kv => kv.Key.HasVersion(version))
				.ToDictionary(kv => kv.Key.XName(version), kv => kv.Value.XName(version));

			// Matching is on the full XName, namespace included, so elements of another version's
			// namespace are not counted.
			var countedSalaries = salaryElementCandidates.Where(e => salaryToCounter.ContainsKey(e.Name));
			// Every key starts at zero, so a counter with no matching salaries is set to 0 instead
			// of keeping its old value.
			var tally = salaryToCounter.Keys.ToDictionary(name => name, name => 0);
			foreach (var salary in countedSalaries)
			{
				// For example, two Qst_Payment elements and one Qst_AdditionalPayment give tallies
				// 2 and 1, written to Qst_PaymentTotal_Counter and Qst_AdditionalPayment_Counter
				// respectively.
				tally[salary.Name] += 1;
			}

			foreach (var salaryName in salaryToCounter.Keys)
			{
				var counterName = salaryToCounter[salaryName];
				// Element looks only at direct children of the root.
				var counterElement = salaryCountersRoot.Element(counterName);

				// Missing counter elements are skipped rather than created.
				if (counterElement != null)
				{
					var count = tally[salaryName];
					counterElement.SetValue(count);
				}
			}
		}
	}
}
