/*
 * Unit tests for Brirelio model data. They cover equality of receiver identifiers, round trips of
 * end receivers and date tuples through their serialized form, and reading a withdrawal reason and
 * a salary status from XML built in place.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quanotra.Brirelio.Model;
using Xunit;

namespace Quanotra.Brirelio.Engine.Tests
{
	public class DataTests
	{
		[Fact]
		public void ReceiverIdsThatAreEqualAreFoundInASet()
		{
			// Both sets must find domainOnly while holding only withInstitution, which takes
			// matching hash codes as well as Equals for the two ids, by default and through
			// ReceiverIdEqualityComparer.Default.
			var withInstitution = new ReceiverId (DomainId.BvgLpp, "Caisse A");
			var domainOnly = new ReceiverId (DomainId.BvgLpp);

			Assert.Contains (domainOnly, new HashSet<ReceiverId> { withInstitution });
			Assert.Contains (domainOnly, new HashSet<ReceiverId> (new[] { withInstitution }, ReceiverIdEqualityComparer.Default));
		}

		[Fact]
		public void InsuranceReceiverReadFromVersion3DataIsFoundInASet()
		{
			var written = new Data.EndReceiverInsurance ("Caisse A", "LPP1", Data.EndReceiverInsuranceKind.BVGLPP);

			// The receiver read back must hash the same way each time, or the set would not find
			// it even though it holds that very object.
			var read = Data.EndReceiver.Deserialize (BrirelioVersion.V3, written.GetData (BrirelioVersion.V3));

			Assert.Contains (read, new HashSet<Data.EndReceiver> { read });
		}

		[Fact]
		public void TaxReceiverReadsBackFromItsData()
		{
			var written = new Data.EndReceiverTax (Canton.VD);

			Assert.Equal (written, Data.EndReceiver.Deserialize (BrirelioVersion.V4, written.GetData (BrirelioVersion.V4)));
		}

		[Fact]
		public void DateTimeReadsBackAsWritten()
		{
			var written = new DateTime (2024, 3, 1, 10, 30, 0, DateTimeKind.Utc);
			// MoveNext places the enumerator on its single tuple before ParseDateTime is called.
			var data = new List<Tuple<string, string>> { TupleSerialization.CreateTupleForDateTime ("Start time", written) }.GetEnumerator ();
			data.MoveNext ();

			var read = data.ParseDateTime ("Start time");

			Assert.Equal (written, read);
			// DateTime equality ignores Kind, so the UTC kind is checked on its own.
			Assert.Equal (DateTimeKind.Utc, read.Kind);
		}

		[Fact]
		public void WithdrawalReasonSettledCIsRead()
		{
			var v = BrirelioVersion.V4;
			var withdrawal = new XElement (SdTag.Withdrawal.XName (v), new XElement (SdTag.Reason.XName (v), "Settled-C"));

			// The hyphenated value Settled-C must map to the enum member Settled_C.
			Assert.Equal (DeclarationCategoryReasonWithdrawal.Settled_C, new DeclarationCategoryDetailWithdrawal (withdrawal, v).Reason);
		}

		[Fact]
		public void StatusWithoutPlausibilityStateIsPending()
		{
			var v = BrirelioVersion.V4;
			// The status holds only JobFinished set to false, with no plausibility state.
			var status = new XDocument (new XElement (SdstTag.GetStatusFromDeclareSalaryResponse.XName (v), new XElement (SdcTag.JobFinished.XName (v), false)));

			Assert.True (new GetStatusFromDeclareSalaryResponse (status, v).ValidateJobPending ());
		}
	}
}
