/*
 * Holds a number, label and date range as get-only values fixed at construction; the constructor
 * does not check StartDate against EndDate.
 */
using Quanotra.Banking.Model.Account;
using System;

namespace Quanotra.Banking.Model.Implementation.Account
{
	internal class ComptaAccount : IComptaAccount
	{
		public ComptaAccount(string no, string label, DateTime startDate, DateTime endDate)
		{
			this.No = no;
			this.Label = label;
			this.StartDate = startDate;
			this.EndDate = endDate;
		}

		public string No { get; }

		public string Label { get; }

		public DateTime StartDate { get; }

		public DateTime EndDate { get; }
	}
}
