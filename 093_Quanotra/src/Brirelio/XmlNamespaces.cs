/*
 * Resolves the XML namespaces of a salary declaration for a given BrirelioVersion and, in the
 * other direction, recovers the version from the namespace URI of an element, attribute or name.
 * The forward methods cast the version to int and ask XTag for the namespace of one tag enum type.
 * The reverse methods extract the eight-digit date segment with a regular expression and look it
 * up in BrirelioUri.ToVersion.
 */
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Quanotra.ComponentModel;

namespace Quanotra.Brirelio
{
	public static class XmlNamespaces
	{
		public static XNamespace Sd(BrirelioVersion version)
		{
			// The version's integer value is the revision number XTag looks up for SdTag; Sdc and
			// Sdst below do the same for their own tag types.
			return XTag.XNamespace<SdTag> ((int)version);
		}

		public static XNamespace Sdc(BrirelioVersion version)
		{
			return XTag.XNamespace<SdcTag> ((int)version);
		}

		public static XNamespace Sdst(BrirelioVersion version)
		{
			return XTag.XNamespace<SdstTag> ((int)version);
		}


		/// <summary>
		/// The element, attribute and name overloads all funnel into the string overload, so each
		/// throws ArgumentException for any non-brirelio namespace, including the empty namespace
		/// of an unqualified name.
		/// </summary>
		public static BrirelioVersion Version (this XElement element)
		{
			return Version (element.Name);
		}

		public static BrirelioVersion Version (this XAttribute attribute)
		{
			return Version (attribute.Name);
		}

		public static BrirelioVersion Version (this XName name)
		{
			return Version (name.NamespaceName);
		}

		private static BrirelioVersion Version (string sdNamespace)
		{
			// The pattern is unanchored, so the Container and ServiceTypes namespaces, which
			// extend "SalaryDeclaration", also match and give the same version.
			var match = Regex.Match (sdNamespace, @"http://www.brirelio.ch/schema/sd/(\d{8})/SalaryDeclaration");

			if (match.Success)
			{
				var dotNetTime = match.Groups[1].ToString ();
				BrirelioVersion version;
				// The date must be a key of BrirelioUri.ToVersion; a well-formed URI with an
				// unknown date such as 20100101 falls through to the exception.
				if (BrirelioUri.ToVersion.TryGetValue (dotNetTime, out version))
				{
					return version;
				}
			}

			throw new System.ArgumentException ("Given namespace is not a brirelio namespace");
		}

		/// <summary>
		/// Namespace URIs per version, kept alongside the V2, V3 and V4 constants; their dates must
		/// agree with BrirelioUri.
		/// </summary>
		private static Dictionary<BrirelioVersion, string> salaryDeclaration = new Dictionary<BrirelioVersion,string>()
		{
			{BrirelioVersion.V2, V2.SalaryDeclaration},
			{BrirelioVersion.V3, V3.SalaryDeclaration},
			{BrirelioVersion.V4, V4.SalaryDeclaration}
		};

		private static Dictionary<BrirelioVersion, string> salaryDeclarationContainer = new Dictionary<BrirelioVersion,string>()
		{
			{BrirelioVersion.V2, V2.SalaryDeclarationContainer},
			{BrirelioVersion.V3, V3.SalaryDeclarationContainer},
			{BrirelioVersion.V4, V4.SalaryDeclarationContainer}
		};

		private static Dictionary<BrirelioVersion, string> salaryDeclarationServiceTypes = new Dictionary<BrirelioVersion,string>()
		{
			{BrirelioVersion.V2, V2.SalaryDeclarationServiceTypes},
			{BrirelioVersion.V3, V3.SalaryDeclarationServiceTypes},
			{BrirelioVersion.V4, V4.SalaryDeclarationServiceTypes}
		};

		/// <summary>
		/// The date segment in each URI here equals the matching BrirelioUri entry, which is what
		/// lets Version map these namespaces back to V2, V3 and V4.
		/// </summary>
		private static class V2
		{
			public const string SalaryDeclaration = @"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration";
			public const string SalaryDeclarationContainer = @"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer";
			public const string SalaryDeclarationServiceTypes = @"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes";
		}

		private static class V3
		{
			public const string SalaryDeclaration = @"http://www.brirelio.ch/schema/sd/20090803/SalaryDeclaration";
			public const string SalaryDeclarationContainer = @"http://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationContainer";
			public const string SalaryDeclarationServiceTypes = @"http://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationServiceTypes";
		}

		private static class V4
		{
			public const string SalaryDeclaration = @"http://www.brirelio.ch/schema/sd/20130514/SalaryDeclaration";
			public const string SalaryDeclarationContainer = @"http://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationContainer";
			public const string SalaryDeclarationServiceTypes = @"http://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationServiceTypes";
		}
	}
}
