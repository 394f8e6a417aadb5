/*
 * Builds compiled XML schema sets, one per BrirelioVersion, from three schema texts held as string
 * resources. Get returns a cached set from a static dictionary and constructs one on first
 * request. The constructor parses each resource as UTF-8, adds it to the set and then compiles, so
 * references between the three schemas are resolved only once all of them are present. Versions
 * other than V2, V3 and V4 throw NotImplementedException.
 */
namespace Quanotra.Brirelio.Model
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Schema;
	using Quanotra.Brirelio;

	public class BrirelioSchema : XmlSchemaSet
	{
		/// <summary>
		/// Cache keyed by version, filled lazily by Get so each version's schemas are parsed and
		/// compiled once.
		/// </summary>
		static readonly Dictionary<BrirelioVersion, BrirelioSchema> schemas = new Dictionary<BrirelioVersion, BrirelioSchema>();

		public static BrirelioSchema Get(BrirelioVersion version)
		{
			return schemas.GetOrAdd(version, x => new BrirelioSchema(version));
		}

		public BrirelioSchema(BrirelioVersion version)
		{
			// With no resolver, external includes or imports are not fetched, so the three
			// resources added below must supply all the types they reference.
			this.XmlResolver = null;
			BrirelioSchema.GetSchemas(version).Do(x => this.Add(x));
			// Compile must follow the adds; it links the schemas to each other and fails if a
			// reference stays unresolved.
			this.Compile();
		}

		static IEnumerable<string> SchemaResourcesV2
		{
			get
			{
				yield return Brirelio.Properties.Resources.V2SalaryDeclaration;
				yield return Brirelio.Properties.Resources.V2SalaryDeclarationContainer;
				yield return Brirelio.Properties.Resources.V2SalaryDeclarationServiceTypes;
			}
		}

		static IEnumerable<string> SchemaResourcesV3
		{
			get
			{
				yield return Brirelio.Properties.Resources.V3SalaryDeclaration;
				yield return Brirelio.Properties.Resources.V3SalaryDeclarationContainer;
				yield return Brirelio.Properties.Resources.V3SalaryDeclarationServiceTypes;
			}
		}

		static IEnumerable<string> SchemaResourcesV4
		{
			get
			{
				yield return Brirelio.Properties.Resources.V4SalaryDeclaration;
				yield return Brirelio.Properties.Resources.V4SalaryDeclarationContainer;
				yield return Brirelio.Properties.Resources.V4SalaryDeclarationServiceTypes;
			}
		}

		static IEnumerable<string> GetSchemaResources(BrirelioVersion version)
		{
			switch (version)
			{
				case BrirelioVersion.V2:
					return BrirelioSchema.SchemaResourcesV2;
				case BrirelioVersion.V3:
					return BrirelioSchema.SchemaResourcesV3;
				case BrirelioVersion.V4:
					return BrirelioSchema.SchemaResourcesV4;
				default:
					throw new System.NotImplementedException();
			}
		}

		static IEnumerable<XmlSchema> GetSchemas(BrirelioVersion version)
		{
			// Select is lazy, so parsing happens when the constructor enumerates the result.
			return GetSchemaResources(version).Select(x => ParseSchema(x));
		}

		static XmlSchema ParseSchema(string schemaContent)
		{
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(schemaContent)))
			{
				// With a null validation handler, schema syntax errors surface as exceptions
				// instead of being reported.
				return XmlSchema.Read(stream, null);
			}
		}
	}
}
