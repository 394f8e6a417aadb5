/*
 * Prunes salary data in place per receiver: RemoveSalaries walks persons, then salary groups, then
 * salaries, deleting entries whose receiver id is in a set, while RemoveSalariesExcept walks the
 * same chain keeping one receiver only. Each level delegates downward, then removes its own node
 * once empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>SplitExtensions</c> provide some extension methods used by the 
	/// service request <c>Split</c> methods.
	/// </summary>
	internal static class SplitExtensions
	{
		public static void RemoveSalaries(this IEnumerable<Person> persons, IEnumerable<ReceiverId> receiverIds)
		{
			foreach (var p in persons)
			{
				p.RemoveSalaries (receiverIds);
			}
		}

		public static void RemoveSalaries(this Person person, IEnumerable<ReceiverId> receiverIds)
		{
			// ToList snapshots the groups, since removing nodes inside the loop would otherwise
			// change the sequence being walked.
			foreach (var g in person.AllSalaryGroups.ToList ())
			{
				g.Remove (receiverIds);
			}
		}

		public static void Remove(this ISalaryGroup salaryGroup, IEnumerable<ReceiverId> receiverIds)
		{
			if (receiverIds.Contains (salaryGroup.ReceiverId))
			{
				foreach (var s in salaryGroup.ToList ())
				{
					s.Remove (receiverIds);
				}
				// A group left with no salaries is dropped; groups of receivers outside the set
				// stay untouched.
				if (!salaryGroup.Any ())
				{
					salaryGroup.Root.Remove ();
				}
			}
		}

		public static void Remove(this ISalary salary, IEnumerable<ReceiverId> receiverIds)
		{
			if (receiverIds.Contains (salary.ReceiverId))
			{
				salary.Root.Remove ();
			}
		}

		public static void RemoveSalariesExcept(this IEnumerable<Person> persons, ReceiverId receiverId)
		{
			foreach (var p in persons)
			{
				p.RemoveSalariesExcept (receiverId);
			}
		}

		public static void RemoveSalariesExcept(this Person person, ReceiverId receiverId)
		{
			foreach (var g in person.AllSalaryGroups.ToList ())
			{
				g.RemoveExcept (receiverId);
			}
			// Unlike RemoveSalaries, a person left without any salary group is removed too.
			if (!person.AllSalaryGroups.Any ())
			{
				person.Root.Remove ();
			}
		}

		public static void RemoveExcept(this ISalaryGroup salaryGroup, ReceiverId receiverId)
		{
			if (salaryGroup.ReceiverId == receiverId)
			{
				foreach (var s in salaryGroup.ToList ())
				{
					s.RemoveExcept (receiverId);
				}
				if (!salaryGroup.Any ())
				{
					salaryGroup.Root.Remove ();
				}
			}
			else
			{
				salaryGroup.Root.Remove ();
			}
		}

		public static void RemoveExcept(this ISalary salary, ReceiverId receiverId)
		{
			if (salary.ReceiverId != receiverId)
			{
				salary.Root.Remove ();
			}
		}
	}
}
