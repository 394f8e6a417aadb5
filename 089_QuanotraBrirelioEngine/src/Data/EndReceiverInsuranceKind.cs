/*
 * Enumerates end receiver insurance kinds; AHVAVS, listed first, is the default.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;


namespace Quanotra.Brirelio.Engine.Data
{
	public enum EndReceiverInsuranceKind
	{
		AHVAVS,
		BVGLPP,
		FAKCAF,
		KTGAMC,
		UVGLAA,
		UVGZLAAC
	}


}
