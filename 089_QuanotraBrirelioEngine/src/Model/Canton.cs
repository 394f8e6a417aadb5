/*
 * Cantons by two-letter code, plus EX; default numbering starts at AG as zero.
 */
using Quanotra.Brirelio;


namespace Quanotra.Brirelio.Engine.Model
{
	#region Canton enumerations
		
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
		EX,
	}
	
		
	#endregion
	
	
}
