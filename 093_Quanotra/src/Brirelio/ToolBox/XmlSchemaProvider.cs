/*
 * Loads XML schemas stored as embedded resources of the assembly that holds XmlSchemaProvider,
 * either one at a time or all three for a version as an XmlSchemaSet. The nested ResourceIds class
 * builds each resource name from a version and a fixed file name. Both the single getters and
 * GetSchemaSet pass those names through GetSchema.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Quanotra.Brirelio.ToolBox
{
	public class XmlSchemaProvider
	{
		public static XmlSchemaSet GetSchemaSet(BrirelioVersion version)
		{
			// With XmlResolver set to null, the set resolves no external references, so it holds
			// only the schemas added below.
			var schemaSet = new XmlSchemaSet { XmlResolver = null };

			foreach (var resourceId in XmlSchemaProvider.ResourceIds.For(version))
			{
				schemaSet.Add(XmlSchemaProvider.GetSchema(resourceId));
			}

			return schemaSet;
		}

		public static XmlSchema GetSalaryDeclarationSchema(BrirelioVersion version)
		{
			var resourceId = XmlSchemaProvider.ResourceIds.SalaryDeclaration(version);
			return XmlSchemaProvider.GetSchema(resourceId);
		}

		public static XmlSchema GetSalaryDeclarationContainerSchema(BrirelioVersion version)
		{
			var resourceId = XmlSchemaProvider.ResourceIds.SalaryDeclarationContainer(version);
			return XmlSchemaProvider.GetSchema(resourceId);
		}

		public static XmlSchema GetSalaryDeclarationServiceTypesSchema(BrirelioVersion version)
		{
			var resourceId = XmlSchemaProvider.ResourceIds.SalaryDeclarationServiceTypes(version);
			return XmlSchemaProvider.GetSchema(resourceId);
		}

		private static XmlSchema GetSchema(string resourceId)
		{
			var stream = System.Reflection.Assembly.GetAssembly(typeof(XmlSchemaProvider)).GetManifestResourceStream(resourceId);
			// A null event handler makes schema errors throw XmlSchemaException instead of being
			// reported.
			return XmlSchema.Read(stream, null);
		}

		public static class ResourceIds
		{
			/// <summary>
			/// Yields the three names in a fixed order, which GetSchemaSet follows when it adds the
			/// schemas.
			/// </summary>
			public static IEnumerable<string> For(BrirelioVersion version)
			{
				yield return SalaryDeclaration(version);
				yield return SalaryDeclarationContainer(version);
				yield return SalaryDeclarationServiceTypes(version);
			}

			const string sd = "SalaryDeclaration.xsd";
			const string sdContainer = "SalaryDeclarationContainer.xsd";
			const string sdServiceTypes = "SalaryDeclarationServiceTypes.xsd";

			/// <summary>
			/// Every name goes through ResourceId.GetPath with the same anchor type and differs
			/// only in version and file name.
			/// </summary>
			public static string SalaryDeclaration(BrirelioVersion version)
			{
				return ResourceId.GetPath(typeof(XmlSchemaProvider), version, XmlSchemaProvider.ResourceIds.sd);
			}

			public static string SalaryDeclarationContainer(BrirelioVersion version)
			{
				return ResourceId.GetPath(typeof(XmlSchemaProvider), version, XmlSchemaProvider.ResourceIds.sdContainer);
			}

			public static string SalaryDeclarationServiceTypes(BrirelioVersion version)
			{
				return ResourceId.GetPath(typeof(XmlSchemaProvider), version, XmlSchemaProvider.ResourceIds.sdServiceTypes);
			}
		}
	}
}
