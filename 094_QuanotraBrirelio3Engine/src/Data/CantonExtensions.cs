/*
 * Maps an exact two-letter upper-case code to the Canton enum, with "EX" as one extra code. The
 * match is case-sensitive, so "zh" fails.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
	public static class CantonExtensions
	{
		public static Canton ToCanton(this String text)
		{
			switch (text)
			{
				case "AG":
					return Canton.AG;
				case "AI":
					return Canton.AI;
				case "AR":
					return Canton.AR;
				case "BE":
					return Canton.BE;
				case "BL":
					return Canton.BL;
				case "BS":
					return Canton.BS;
				case "FR":
					return Canton.FR;
				case "GE":
					return Canton.GE;
				case "GL":
					return Canton.GL;
				case "GR":
					return Canton.GR;
				case "JU":
					return Canton.JU;
				case "LU":
					return Canton.LU;
				case "NE":
					return Canton.NE;
				case "NW":
					return Canton.NW;
				case "OW":
					return Canton.OW;
				case "SG":
					return Canton.SG;
				case "SH":
					return Canton.SH;
				case "SO":
					return Canton.SO;
				case "SZ":
					return Canton.SZ;
				case "TG":
					return Canton.TG;
				case "TI":
					return Canton.TI;
				case "UR":
					return Canton.UR;
				case "VD":
					return Canton.VD;
				case "VS":
					return Canton.VS;
				case "ZG":
					return Canton.ZG;
				case "ZH":
					return Canton.ZH;
				case "EX":
					return Canton.EX;
				// Lower-case text, unknown codes and null all land here. A null value gives the
				// message "Invalid canton: " with nothing after it.
				default:
					throw new NotImplementedException("Invalid canton: " + text);
			}
		}
	}
}
