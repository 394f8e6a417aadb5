/*
 * Runs the Brirelio engine's ping check and interoperability check, in test mode with French,
 * against the distributor that TestDistributor starts once for the whole run.
 */
using System;
using Quanotra.Brirelio.Engine.Check;
using Xunit;

namespace Quanotra.Brirelio.Engine.Tests
{
	public class ChecksTests
	{
		public ChecksTests()
		{
			// Touching Instance starts the distributor and sets its address variable before any
			// engine is created.
			Assert.NotNull (TestDistributor.Instance);
			this.factory = new BrirelioEngineFactory (BrirelioMode.Test, Language.French);
		}

		[Theory]
		[InlineData (BrirelioVersion.V3)]
		[InlineData (BrirelioVersion.V4)]
		public void PingReachesTheDistributor(BrirelioVersion version)
		{
			var ping = PingCheck.Create (this.factory.CreateEngine (version));

			ping.Execute ();

			Assert.Null (ping.Error);
			Assert.True (ping.IsSuccess);
		}

		[Fact]
		public void InteroperabilityCheckComparesTheServerAnswers()
		{
			var check = new InteroperabilityCheck (this.factory.CreateEngine (BrirelioVersion.V4));

			check.Execute ();

			Assert.Null (check.Error);
			Assert.True (check.IsSuccess);
			Assert.Equal (999000000001.00m, check.ResultAddition);
		}

		private readonly BrirelioEngineFactory factory;
	}
}
