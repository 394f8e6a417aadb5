using System;

namespace Quanotra.Brirelio.Engine.Tests
{
	/// <summary>
	/// One distributor stand-in for the whole test run: the engine reads its address once.
	/// </summary>
	internal static class TestDistributor
	{
		public static readonly SalaryDistributor.Distributor Instance = TestDistributor.Start ();

		private static SalaryDistributor.Distributor Start()
		{
			var distributor = new SalaryDistributor.Distributor (8457);
			Environment.SetEnvironmentVariable ("QUANOTRA_BRIRELIO_DISTRIBUTOR", distributor.BaseUri.ToString ());
			return distributor;
		}
	}
}
