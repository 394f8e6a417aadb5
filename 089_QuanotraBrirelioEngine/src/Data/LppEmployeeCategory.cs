/*
 * Tells whether an employee's LPP category is identified, unknown or missing.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum LppEmployeeCategory
	{
		Identified,
		Unknown,
		Missing,
	}

}
