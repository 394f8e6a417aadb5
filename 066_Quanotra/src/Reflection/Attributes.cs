using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Reflection
{
	public static class Attributes
	{
		/// <summary>
		/// Attributes of type <typeparamref name="TAttribute"/> put on the type <typeparamref name="T"/> itself.
		/// </summary>
		public static IEnumerable<TAttribute> Get<TAttribute, T>()
			where TAttribute : Attribute
		{
			return typeof (T).GetCustomAttributes (typeof (TAttribute), false).Cast<TAttribute> ();
		}

		/// <summary>
		/// Attributes of type <typeparamref name="TAttribute"/> put on the enum member of <paramref name="value"/>;
		/// none for a value that names no member.
		/// </summary>
		public static IEnumerable<TAttribute> GetEnumAttributes<TAttribute, TEnum>(TEnum value)
			where TAttribute : Attribute
			where TEnum : struct
		{
			var name  = Enum.GetName (typeof (TEnum), value);
			var field = name == null ? null : typeof (TEnum).GetField (name);

			return field == null
				? Enumerable.Empty<TAttribute> ()
				: field.GetCustomAttributes (typeof (TAttribute), false).Cast<TAttribute> ();
		}
	}
}
