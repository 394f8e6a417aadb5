/*
 * Builds one XmlValidator per listed version when the type initializes, from the resource names
 * XmlSchemaProvider gives, and hands them out by version.
 */
using Quanotra.Common.Support;
using System.Collections.Generic;
using System.Reflection;

namespace Quanotra.Brirelio.ToolBox
{
	public static class XmlValidators
	{
		public static readonly XmlValidator V2 = XmlValidator.Create(Assembly.GetExecutingAssembly(), XmlSchemaProvider.ResourceIds.For(BrirelioVersion.V2));
		public static readonly XmlValidator V3 = XmlValidator.Create(Assembly.GetExecutingAssembly(), XmlSchemaProvider.ResourceIds.For(BrirelioVersion.V3));
		public static readonly XmlValidator V4 = XmlValidator.Create(Assembly.GetExecutingAssembly(), XmlSchemaProvider.ResourceIds.For(BrirelioVersion.V4));

		/// <summary>
		/// Static fields initialize in declaration order, so this must stay below V2–V4 or it would
		/// store nulls.
		/// </summary>
		static readonly Dictionary<BrirelioVersion, XmlValidator> validators = new Dictionary<BrirelioVersion, XmlValidator>
		{
			{ BrirelioVersion.V2, V2 },
			{ BrirelioVersion.V3, V3 },
			{ BrirelioVersion.V4, V4 }
		};

		public static Quanotra.Common.Support.XmlValidator Get(BrirelioVersion version)
		{
			// A version missing from the dictionary throws KeyNotFoundException.
			return XmlValidators.validators[version];
		}
	}
}
