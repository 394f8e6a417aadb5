/*
 * Lists canton codes used as CantonId by the tax and tax-at-source interfaces.
 */
namespace Quanotra.Brirelio.Model
{
	public enum Canton
	{
		AG,
		AI,
		AR,
		BE,
		BL,
		BS,
		FR,
		GE,
		GL,
		GR,
		JU,
		LU,
		NE,
		NW,
		OW,
		SG,
		SH,
		SO,
		SZ,
		TG,
		TI,
		UR,
		VD,
		VS,
		ZG,
		ZH,
		EX
    }
}
