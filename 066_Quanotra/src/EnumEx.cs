/*
 * Turns enum values into display text, using a DescriptionAttribute on the matching field if there
 * is one and the value's name otherwise; also lists an enum's distinct values.
 */
using System.ComponentModel;
using System.Linq;

namespace Quanotra
{
	public static class EnumEx
	{
		public static System.Collections.Generic.IEnumerable<TEnum> GetValues<TEnum>()
			where TEnum : struct
		{
			// Distinct keeps one entry when several members share the same number.
			return System.Enum.GetValues (typeof (TEnum)).Cast<TEnum> ().Distinct ();
		}

		public static string GetDescription(this System.Enum value)
		{
			var attribute = value.GetDescriptionAttribute ();

			return attribute != null
				? attribute.Description
				: value.ToString ();
		}

		private static DescriptionAttribute GetDescriptionAttribute(this System.Enum value)
		{
			var       type  = value.GetType ();
			var       field = type.GetField (value.ToString ());

			// A value that matches no single member, such as a combination of flags, has no field
			// here.
			if (field == null)
			{
				return null;
			}

			var attributes = field.GetCustomAttributes (typeof (DescriptionAttribute), false);

			return attributes.OfType<DescriptionAttribute> ().FirstOrDefault ();
		}
	}
}
