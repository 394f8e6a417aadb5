/*
 * Argument guards that throw the matching argument exception, carrying the optional parameter
 * name.
 */
using System;

namespace Quanotra.Diagnostics
{
	/// <summary>
	/// Argument checks that throw the matching argument exception.
	/// </summary>
	public static class Contract
	{
		public static void ThrowIfNull(object value, string name = null)
		{
			if (value == null)
			{
				throw new ArgumentNullException (name);
			}
		}

		public static void ThrowIfNullOrEmpty(string value, string name = null)
		{
			// Null is checked first, so the Length test below never dereferences null.
			Contract.ThrowIfNull (value, name);

			if (value.Length == 0)
			{
				throw new ArgumentException ("Value must not be empty", name);
			}
		}
	}
}
