using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Diagnostics;

namespace Quanotra.Brirelio
{
	/// <summary>
	/// User can use this class to split a Brirelio file into smaller Brirelio files (based on the institutions
	/// involved in the file).
	/// </summary>
	public class BrirelioFileProcessor
	{
		protected readonly XmlSchemaSet				xmlSchemaSet;
		protected static readonly Dictionary<XmlSchemaTag, string> nameSpaces =
			new Dictionary<XmlSchemaTag, string>
			{
				{XmlSchemaTag.ST,"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes"},
				{XmlSchemaTag.CT,"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer"},
				{XmlSchemaTag.SD,"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration"},
				{XmlSchemaTag.XSI,"http://www.w3.org/2001/XMLSchema-instance"}
			};


		/// <summary />
		public BrirelioFileProcessor()
		{
			this.xmlSchemaSet	 		= new XmlSchemaSet ();

			var assemblyDirectoryPath	= Assembly.GetExecutingAssembly ().Location;
			var directoryPath			= Path.GetDirectoryName (assemblyDirectoryPath);
			var tryDirectoryPath		= directoryPath;

			// The schemas are looked up first beside the assembly and then in its XSD subfolder.
			// Only the asserts check the fallback, and they are compiled out of release builds, so
			// missing files there surface as errors in Add below.
			if (!GetXsdFilePaths (tryDirectoryPath).All (path => File.Exists (path)))
			{
				//	Process called using command line.

				tryDirectoryPath = System.IO.Path.Combine (directoryPath, @"XSD");
				Debug.Assert (Directory.Exists (tryDirectoryPath));
				Debug.Assert (GetXsdFilePaths (tryDirectoryPath).All (path => File.Exists (path)));
			}

			foreach (var file in GetXsdFilePaths (tryDirectoryPath))
			{
				// Each file is compiled in its own set with a URL resolver, so that its imports
				// and includes are resolved relative to that file before it is merged into the
				// shared set.
				var schemaSet = new XmlSchemaSet ();
				schemaSet.XmlResolver = new XmlUrlResolver ();
				schemaSet.Add (null, file);
				schemaSet.Compile ();

				xmlSchemaSet.Add (schemaSet);
			}
		}


		/// <summary>
		/// This methods takes a Brirelio file and splits it into a small number of Brirelio file.  Each
		/// file resulting from this operation followes Brirelio policy (does not contain a distributor
		/// tag with more than one instance of an institution). This method creates a new folder based on the
		/// file name of the original file.
		/// </summary>
		/// <param name="file">file path of the Brirelio file</param>
		public void SplitFile(string file)
		{
			// The output folder is named after the input file but placed at the root of its drive,
			// not beside the file. For example, "C:\data\lohn.xml" goes to "C:\lohn (xml)\".
			var directory = Path.GetPathRoot (file) + Path.GetFileNameWithoutExtension (file) + " (xml)" + Path.DirectorySeparatorChar;
			this.SplitFile (file, directory);
		}


		/// <summary>
		/// Same as the description of the method of the same name, but with an explicit output directory.
		/// </summary>
		/// <param name="inputFile">input file path of the Brirelio file</param>
		/// <param name="outputDirectory">output directory path of the smaller Brirelio files.  The directory is created if it does not exist.</param>
		public void SplitFile(string inputFile, string outputDirectory)
		{
			var xmlData = Load (inputFile);

			Validate (xmlData);

			if (!Directory.Exists (outputDirectory))
			{
				Directory.CreateDirectory (outputDirectory);
			}

			// Both passes reread the input file, so the input must stay unchanged on disk until
			// splitting is finished.
			ProcessSingleInstitutions (inputFile, outputDirectory, xmlData);
			ProcessMultiInstitutions (inputFile, outputDirectory, xmlData);
		}


		/// <summary>
		/// This method reads in a Brirelio file using the XmlReader and creates a XElement that represents
		/// this xml data.
		/// </summary>
		/// <param name="fileName">the path of the Brirelio file</param>
		/// <returns>a XElement containing the root of the xml document</returns>
		protected static XElement Load(string fileName)
		{
			using (var sr = new StreamReader (fileName))
			using (var xr = XmlReader.Create (sr))
			{
				return XElement.Load (xr);
			}
		}


		/// <summary>
		/// This methods takes a XElement containing Brirelio data and serializes it to a file using XmlWriter.
		/// </summary>
		/// <param name="fileName">the output file path</param>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		protected static void Save(string fileName, XElement xmlData)
		{
			var settings = new XmlWriterSettings
			{
				Indent = true,
				NewLineOnAttributes = true,
			};

			using (var sw = new StreamWriter (fileName))
			using (var xw = XmlWriter.Create (sw, settings))
			{
				xmlData.Save (xw);
			}
		}


		/// <summary>
		/// This methods takes a XElement containing Brirelio data and verifies it against the official Brirelio XSD files.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <exception cref="Xml.XmlException">Thrown when the xmlData does not validate.</exception>
		protected void Validate(XElement xmlData)
		{
			var xmlDataDoc = new XDocument (xmlData);
			// Any schema error or warning throws at its first occurrence, so only the first
			// problem is reported.
			xmlDataDoc.Validate (xmlSchemaSet, (sender, e) =>
				{
					//	This lambda expression gets called by the Validate method if validation fails.
					throw new XmlException (e.Message);
				});
		}


		/// <summary>
		/// This method processes all institutions that are unique (only appear once as a distributor of salary data in the Brirelio file).
		/// It creates output files for each unique institution.
		/// </summary>
		/// <param name="inputFile">the full path of the input file</param>
		/// <param name="outputDirectory">the output directory path</param>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		protected void ProcessSingleInstitutions(string inputFile, string outputDirectory, XElement xmlData)
		{
			// Nothing is passed as institution, so in SameInstitution every element of this
			// distributor matches, whatever its id.
			foreach (var distributor in GetSingleDistributors (xmlData).Select (e => e.Name.LocalName))
			{
				this.ProcessInstitution (inputFile, outputDirectory, distributor, null);
			}
		}


		/// <summary>
		/// This method processes all institutions that are <b>not</b> unique (appear more than once as a distributor of salary data in the Brirelio file).
		/// It creates one output file for each instance of an institution (it duplicates the data of everything else in the process).
		/// </summary>
		/// <param name="inputFile">the full path of the input file</param>
		/// <param name="outputDirectory">the output directory path</param>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		protected void ProcessMultiInstitutions(string inputFile, string outputDirectory, XElement xmlData)
		{
			var distributors = GetMultiDistributors (xmlData);
			foreach (var distributor in distributors.Keys)
			{
				foreach (var institution in distributors[distributor])
				{
					this.ProcessInstitution (inputFile, outputDirectory, distributor, institution);
				}
			}
		}


		/// <summary>
		/// This method splits a Brirelio file into a smaller file.  It processes only institutions specified in the arguments of
		/// the method.  It removes everything unnecessary based on the Brirelio policies for transmitting data.
		/// </summary>
		/// <param name="inputFile">the full path of the input file</param>
		/// <param name="outputDirectory">the output directory path</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		protected void ProcessInstitution(string inputFile, string outputDirectory, string distributor, string institution)
		{
			// Reload from disk for each output so that removals made for one recipient never carry
			// into the next. Every call works on a fresh, complete tree.
			var xmlData = Load (inputFile);

			/*	NOTE: 
			 *	Remove everything pertaining to the distributor that is not being processed.  This includes distributor,
			 *	salary, insurance and salary total tags.
			 */
			BrirelioFileProcessor.RemoveUnnecessaryDistributorTags (xmlData, distributor, institution);
			// Salaries go before the empty-salaries sweep, because a Salaries container only
			// becomes empty once its salary children have been removed.
			BrirelioFileProcessor.RemoveUnnecessarySalaryTags (xmlData, distributor, institution);
			BrirelioFileProcessor.RemoveUnnecessaryInsuranceTags (xmlData, distributor, institution);
			BrirelioFileProcessor.RemoveUnnecessarySalaryTotalTags (xmlData, distributor, institution);
			// Run after the salary removal above. Otherwise containers whose salaries were just
			// removed would stay behind as empty elements.
			BrirelioFileProcessor.RemoveEmptySalariesTags (xmlData);

			//	NOTE: Update the salary tags for each employee (to stay consistent with the updated Brirelio file).
			BrirelioFileProcessor.UpdateSalariesCounterTags (xmlData);

			// Check the trimmed file against the schemas before it is written. A failure throws
			// XmlException and no file is saved for this recipient.
			Validate (xmlData);

			var fileName = BrirelioFileProcessor.GetFileName (outputDirectory, distributor, institution);
			Save (fileName, xmlData);
		}


		/// <summary>
		/// This methods creates a file name for the new files that are generated.
		/// </summary>
		/// <param name="outputDirectory">the output directory path</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns>a string reprsenting the full path of the file to generate</returns>
		protected static string GetFileName(string outputDirectory, string distributor, string institution)
		{
			// The directory is combined with the file name, so a trailing separator is optional.
			// For example, "out\" with "BVG-LPP" and "I2" gives "out\brirelio BVG-LPP
			// I2.xml".
			var fileNameToCreate = Path.Combine (outputDirectory, @"brirelio " + distributor);
			if (institution != null && institution != "")
			{
				fileNameToCreate = fileNameToCreate + " " + institution;
			}
			fileNameToCreate += @".xml";

			return fileNameToCreate;
		}


		/// <summary>
		/// This method figures out which distributor tags are dependent on an institution (they are associated with different institutions).
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>a dictionary containing the distributor tag name as a key, and a list of institutions that are associated with this distributor tag</returns>
		protected static Dictionary<string, List<string>> GetMultiDistributors(XElement xmlData)
		{
			var distributors = new Dictionary<string, List<string>> ();

			foreach (var distributorTagName in GetMultiDistributorTagNames())
			{
				distributors[distributorTagName] = new List<string> ();

				var distributorTags = GetDistributorTags (xmlData, distributorTagName);

				foreach (var distributorTag in distributorTags)
				{
					if (IsProcessByDistributor (distributorTag))
					{
						// A distributor tag without institutionIDRef would throw a
						// NullReferenceException here. The same institution listed twice gives two
						// identical entries, and the second run overwrites the first output file.
						distributors[distributorTagName].Add (distributorTag.Attribute (XName.Get ("institutionIDRef")).Value);
					}
				}
			}

			return distributors;
		}


		/// <summary>
		/// This method figures out which distributor tags are <b>NOT</b> dependent on an institution (this method only returns
		/// distributors that are <b>unique</b>).
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing distributor tags</returns>
		protected static IEnumerable<XElement> GetSingleDistributors(XElement xmlData)
		{
			// Single distributors carry no institution, so one output per tag name is produced.
			// Tags whose ProcessByDistributor is false get no file of their own.
			return GetDistributorTags (xmlData).Where (e => GetSingleDistributorTagNames ().Contains (e.Name.LocalName)).Where (e => IsProcessByDistributor (e));
		}


		/// <summary>
		/// This method removes (in place) all distributor tags that are unnecessary according to the method arguments.  This method removes
		/// distributors that are not related to the arguments.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		protected static void RemoveUnnecessaryDistributorTags(XElement xmlData, string distributor, string institution)
		{
			GetDistributorTags (xmlData).Where (e => !BrirelioFileProcessor.KeepDistributor (e, distributor, institution)).Remove ();
		}


		/// <summary>
		/// This method removes (in place) all salary tags that are unnecessary according to the method arguments.  This method removes
		/// salary data that is not related to the distributor and institution arguments of this method.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		protected static void RemoveUnnecessarySalaryTags(XElement xmlData, string distributor, string institution)
		{
			GetSalaryTags (xmlData).Where (e => !BrirelioFileProcessor.KeepSalary (e, distributor, institution)).Remove ();
		}


		/// <summary>
		/// This method removes (in place) all insurance tags that are unnecessary according to the method arguments.  This method removes
		/// insurance data that is not related to the distributor and institution arguments of this method.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		protected static void RemoveUnnecessaryInsuranceTags(XElement xmlData, string distributor, string institution)
		{
			GetInsuranceTags (xmlData).Where (e => !BrirelioFileProcessor.KeepInsurance (e, distributor, institution)).Remove ();
		}


		/// <summary>
		/// This method removes (in place) all salary total tags that are unnecessary according to the method arguments.  This method removes
		/// salary total data that is not related to the distributor and institution arguments of this method.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		protected static void RemoveUnnecessarySalaryTotalTags(XElement xmlData, string distributor, string institution)
		{
			GetSalaryTotalTags (xmlData).Where (e => !BrirelioFileProcessor.KeepSalaryTotal (e, distributor, institution)).Remove ();
		}


		/// <summary>
		/// This method returns true or false based if the distributor is to be kept or not.
		/// </summary>
		/// <param name="xmlDistributor">a XElement pertaining to a distributor tag</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns><b>true</b> if the distributor will remain; <b>false</b> otherwise</returns>
		protected static bool KeepDistributor(XElement xmlDistributor, string distributor, string institution)
		{
			var distributorTagName = xmlDistributor.Name.LocalName;
			var xmlInstitution = xmlDistributor.Attribute (XName.Get ("institutionIDRef"));

			return SameInstitution (distributorTagName, distributor, xmlInstitution, institution);
		}


		/// <summary>
		/// This method returns true or false based if the salary should be kept or not.
		/// </summary>
		/// <param name="xmlSalary">a XElement pertaining to a salary tag</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns><b>true</b> if the salary will remain; <b>false</b> otherwise</returns>
		protected static bool KeepSalary(XElement xmlSalary, string distributor, string institution)
		{
			var distributorTagName = salaryToDistributorTagNames[xmlSalary.Name.LocalName];
			var xmlInstitution = xmlSalary.Attribute (XName.Get ("institutionIDRef"));

			return SameInstitution (distributorTagName, distributor, xmlInstitution, institution);
		}


		/// <summary>
		/// This method returns true or false based if the insurance should be kept or not.
		/// </summary>
		/// <param name="xmlInsurance">a XElement pertaining to an insurance tag</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns><b>true</b> if the insurance will remain; <b>false</b> otherwise</returns>
		protected static bool KeepInsurance(XElement xmlInsurance, string distributor, string institution)
		{
			var distributorTagName = xmlInsurance.Name.LocalName;
			// Insurance entries define institutionID, where distributors, salaries and totals
			// carry institutionIDRef.
			var xmlInstitution = xmlInsurance.Attribute (XName.Get ("institutionID"));

			return SameInstitution (distributorTagName, distributor, xmlInstitution, institution);
		}


		/// <summary>
		/// This method returns true or false based if the salary total should be kept or not.
		/// </summary>
		/// <param name="xmlSalaryTotal">a XElement pertaining to a salary total tag</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns><b>true</b> if the salary total will remain; <b>false</b> otherwise</returns>
		protected static bool KeepSalaryTotal(XElement xmlSalaryTotal, string distributor, string institution)
		{
			// Only distributors listed in this map have totals, so every child kept by
			// GetSalaryTotalTags has a key here.
			var distributorTagName = salaryTotalsToDistributorTagNames[xmlSalaryTotal.Name.LocalName];
			var xmlInstitution = xmlSalaryTotal.Attribute (XName.Get ("institutionIDRef"));

			return SameInstitution (distributorTagName, distributor, xmlInstitution, institution);
		}


		/// <summary>
		/// This method checks if the id of an xml institution is related to an institution id method argument.
		/// It automatically returns true if the distributor name (method argument) is the same as the name received from
		/// the xml institution.
		/// </summary>
		/// <param name="distributorTagName">the name of the xml distributor tag</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <param name="xmlInstitution">the attribute containing an institution id (can be null)</param>
		/// <param name="institution">the name of the institution (if needed - otherwise leave blank)</param>
		/// <returns><b>true</b> if the distributor and institution are the same; <b>false</b> otherwise</returns>
		protected static bool SameInstitution(string distributorTagName, string distributor, XAttribute xmlInstitution, string institution)
		{
			// Keep this element only if its tag name matches the distributor. When both
			// institution ids are present they must also be equal. A null institution argument, or
			// an element without an id attribute, matches every instance of the distributor. For
			// example, with distributor "BVG-LPP" and institution "I2", a BVG-LPP salary with
			// institutionIDRef "I1" is dropped, while one with no attribute is kept.
			return distributorTagName == distributor && (!(institution != null && xmlInstitution != null) || xmlInstitution.Value == institution);
		}


		/// <summary>
		/// This methods removes (<b>in place</b>) salary tags that are empty (contained no salary tags).  This can occur usually
		/// because a certain city code was involved in a canton (OvercantonalCoOperation reasons).
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		protected static void RemoveEmptySalariesTags(XElement xmlData)
		{
			// Only Salaries containers are removed. A person left without any salaries element
			// stays in the file.
			GetSalariesTags (xmlData).Where (e => !e.HasElements).Remove ();
		}


		/// <summary>
		/// This method updates (<b>in place</b>) the number of counters in the salary counter tag according to the schema specification.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		protected static void UpdateSalariesCounterTags(XElement xmlData)
		{
			var salaryTagNames = new Dictionary<string, int> ();

			foreach (var salaryTagName in BrirelioFileProcessor.salaryToSalaryCounterTagNames.Keys)
			{
				// Seed every known salary name with 0 so that a counter is written even when no
				// salary of that kind is left in the output.
				salaryTagNames[salaryTagName] = 0;
			}

			// This query is lazy and runs against the tree as it stands after the removals.
			var salaryTags = GetSalaryTags (xmlData).Select (e => e.Name.LocalName);

			foreach (var salaryTag in salaryTags)
			{
				// Every name that GetSalaryTags yields is a key of salaryToDistributorTagNames,
				// which has the same keys as salaryToSalaryCounterTagNames, so this indexer always
				// finds a seeded entry. A salary name added to one map but not the other would
				// throw KeyNotFoundException here.
				salaryTagNames[salaryTag] += 1;
			}

			foreach (var salaryName in salaryTagNames.Keys)
			{
				var salaryCounterTag = GetSalaryCounterTag (xmlData, BrirelioFileProcessor.salaryToSalaryCounterTagNames[salaryName]);
				// Every counter is rewritten, including those whose salaries were all removed.
				// Those get 0. For example, a BVG-LPP output holding three BVG-LPP-Salary tags
				// gets NumberOf-BVG-LPP-Salary-Tags = 3 and 0 for all the other counters. If a
				// counter element is absent, GetSalaryCounterTag returns null and SetValue throws.
				salaryCounterTag.SetValue (salaryTagNames[salaryName]);
			}
		}


		/// <summary>
		/// This method returns an <see cref="IEnumerable"/> of tags that represent the distributor tags that are children in the JobHeader tag. 
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing distributor tags</returns>
		protected static IEnumerable<XElement> GetDistributorTags(XElement xmlData)
		{
			// Throws NullReferenceException if Job or Addressees is missing. Validation runs
			// before this on the input file.
			return xmlData.Element (XName.Get ("Job", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.CT])).Element (XName.Get ("Addressees", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.CT])).Elements ();
		}


		/// <summary>
		/// This method returns an <see cref="IEnumerable"/> of tags that represent the distributor tags that are children in the JobHeader
		/// tag and are the same as the argument distributor.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="distributor">the name of the distributor tag</param>
		/// <returns>an <see cref="IEnumerable"/> containing distributor tags</returns>
		protected static IEnumerable<XElement> GetDistributorTags(XElement xmlData, string distributor)
		{
			return GetDistributorTags (xmlData).Where (e => e.Name.LocalName == distributor);
		}


		/// <summary>
		/// This method check to see if a distributor tag is supposed to be processed by this distributor.
		/// </summary>
		/// <param name="xmlDistributor">a XElement that represents an institution tag</param>
		/// <returns>true if the distributor is to process the file; false otherwise</returns>
		protected static bool IsProcessByDistributor(XElement xmlDistributor)
		{
			var xmlProcessByDistributor = xmlDistributor.Element (XName.Get ("ProcessByDistributor", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.CT]));
			// XmlConvert.ToBoolean accepts the schema forms "true", "false", "1" and "0", trimmed.
			// A missing element throws NullReferenceException.
			return XmlConvert.ToBoolean (xmlProcessByDistributor.Value);
		}


		/// <summary>
		/// This method gets the company tag as a root of the new file.  The company tag contains
		/// all the people's salaries.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>a XElement pertaining to the company tag</returns>
		protected static XElement GetCompanyTag(XElement xmlData)
		{
			return xmlData.Element (XName.Get ("SalaryDeclaration", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.CT])).Element (XName.Get ("Company", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD]));
		}


		/// <summary>
		/// This method gets the person tags in the new file.  The person tags pertain to the employees in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing person tags</returns>
		protected static IEnumerable<XElement> GetPersonTags(XElement xmlData)
		{
			return GetCompanyTag (xmlData).Element (XName.Get ("Staff", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD])).Elements (XName.Get ("Person", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD]));
		}


		/// <summary>
		/// This method gets the salaries tags of each person in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing salaries tags</returns>
		protected static IEnumerable<XElement> GetSalariesTags(XElement xmlData)
		{
			return GetPersonTags (xmlData).Elements ().Where (e => GetSalariesTagNames ().Contains (e.Name.LocalName));
		}


		/// <summary>
		/// This method gets the salary tags of each person in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing salary tags</returns>
		protected static IEnumerable<XElement> GetSalaryTags(XElement xmlData)
		{
			return GetSalariesTags (xmlData).Elements ().Where (e => salaryToDistributorTagNames.Keys.Contains (e.Name.LocalName));
		}


		/// <summary>
		/// This method gets the insurance tags in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing insurance tags</returns>
		protected static IEnumerable<XElement> GetInsuranceTags(XElement xmlData)
		{
			return GetCompanyTag (xmlData).Element (XName.Get ("Insurances", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD])).Elements ().Where (e => GetInsuranceTagNames ().Contains (e.Name.LocalName));
		}


		/// <summary>
		/// This method gets the salary total tags in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <returns>an <see cref="IEnumerable"/> containing salary totals tags</returns>
		protected static IEnumerable<XElement> GetSalaryTotalTags(XElement xmlData)
		{
			return GetCompanyTag (xmlData).Element (XName.Get ("SalaryTotals", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD])).Elements ().Where (e => salaryTotalsToDistributorTagNames.Keys.Contains (e.Name.LocalName));
		}


		/// <summary>
		/// This method gets a salary counter tag in the Brirelio file.
		/// </summary>
		/// <param name="xmlData">a XElement containing the root of the xml document</param>
		/// <param name="salaryCounter">the name of the salary counter tag</param>
		/// <returns>the first matching salary counter tag, or <b>null</b> if there is none</returns>
		protected static XElement GetSalaryCounterTag(XElement xmlData, string salaryCounter)
		{
			// Only the first counter of that name is returned. Null means the counter is absent.
			return GetCompanyTag (xmlData).Element (XName.Get ("SalaryCounters", BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD])).Elements (XName.Get (salaryCounter, BrirelioFileProcessor.nameSpaces[BrirelioFileProcessor.XmlSchemaTag.SD])).FirstOrDefault ();
		}


		/// <summary>
		/// This method returns the full path of the XSD files located in a root directory path.
		/// </summary>
		/// <param name="rootPath">a root path where the XSD files are stored</param>
		/// <returns>an <see cref="IEnumerable"/> containing full paths of the xsd files</returns>
		protected static IEnumerable<string> GetXsdFilePaths(string rootPath)
		{
			foreach (var file in GetXsdFileNames())
			{
				yield return Path.Combine (rootPath, file);
			}
		}


		/// <summary>
		/// This method returns the file name of the XSD files (no path - just the file name itself).
		/// </summary>
		/// <returns>an <see cref="IEnumerable"/> containing file names of the xsd files</returns>
		protected static IEnumerable<string> GetXsdFileNames()
		{
			yield return @"CountryCode.xsd";
			yield return @"SalaryDeclaration.xsd";
			yield return @"SalaryDeclarationContainer.xsd";
			yield return @"SalaryDeclarationServiceTypes.xsd";
		}


		/// <summary>
		/// This method returns the names of the distributor tags that are linked with institutions.
		/// </summary>
		/// <returns>an <see cref="IEnumerable"/> containing names as strings of the distributor tags</returns>
		protected static IEnumerable<string> GetMultiDistributorTagNames()
		{
			yield return @"AHV-AVS";
			yield return @"UVG-LAA";
			yield return @"UVGZ-LAAC";
			yield return @"KTG-AMC";
			yield return @"BVG-LPP";
		}


		/// <summary>
		/// This method returns the names of the distributor tags that are <b>NOT</b> linked with institutions.
		/// </summary>
		/// <returns>an <see cref="IEnumerable"/> containing names as strings of the distributor tags</returns>
		protected static IEnumerable<string> GetSingleDistributorTagNames()
		{
			yield return @"FAK-CAF";
			yield return @"CantonalTaxAdministration";
			yield return @"SwissFederalStatisticalOffice";
		}


		/// <summary>
		/// This method returns the names of the salary tags in each person's (employee) tags.  Because
		/// a person's tag can contain more than one of these tags (TaxAnnuity is an example), this method contains
		/// the enumeration containing all possible salary tags that can occur.
		/// </summary>
		/// <returns>an <see cref="IEnumerable"/> containing names as strings of the salary tags</returns>
		protected static IEnumerable<string> GetSalariesTagNames()
		{
			yield return @"AHV-AVS-Salaries";
			yield return @"UVG-LAA-Salaries";
			yield return @"UVGZ-LAAC-Salaries";
			yield return @"KTG-AMC-Salaries";
			yield return @"BVG-LPP-Salaries";
			yield return @"FAK-CAF-Salaries";
			yield return @"TaxSalaries";
			yield return @"StatisticSalaries";
		}


		/// <summary>
		/// This method returns the names of the insurance tags.
		/// </summary>
		/// <returns>an <see cref="IEnumerable"/> containing names as strings of the insurance tags</returns>
		protected static IEnumerable<string> GetInsuranceTagNames()
		{
			yield return @"AHV-AVS";
			yield return @"UVG-LAA";
			yield return @"UVGZ-LAAC";
			yield return @"KTG-AMC";
			yield return @"BVG-LPP";
			yield return @"FAK-CAF";
		}


		/// <summary>
		/// These are the keys of nameSpaces, which maps each one to its namespace URI.
		/// </summary>
		protected enum XmlSchemaTag
		{
			ST, CT, SD, XSI
		}


		protected static readonly Dictionary<string, string> salaryToDistributorTagNames =
			new Dictionary<string, string>
			{
				{@"AHV-AVS-Salary",@"AHV-AVS"},
				{@"UVG-LAA-Salary",@"UVG-LAA"},
				{@"UVGZ-LAAC-Salary",@"UVGZ-LAAC"},
				{@"KTG-AMC-Salary",@"KTG-AMC"},
				{@"BVG-LPP-Salary",@"BVG-LPP"},
				{@"FAK-CAF-Salary",@"FAK-CAF"},
				{@"TaxSalary",@"CantonalTaxAdministration"},
				{@"TaxAnnuity",@"CantonalTaxAdministration"},
				{@"StatisticSalary",@"SwissFederalStatisticalOffice"}
			};


		protected static readonly Dictionary<string, string> salaryTotalsToDistributorTagNames =
			new Dictionary<string, string>
			{
				{@"AHV-AVS-Totals",@"AHV-AVS"},
				{@"UVG-LAA-Totals",@"UVG-LAA"},
				{@"UVGZ-LAAC-Totals",@"UVGZ-LAAC"},
				{@"KTG-AMC-Totals",@"KTG-AMC"},
				{@"FAK-CAF-FLG-LFA-Totals",@"FAK-CAF"}
			};


		protected static readonly Dictionary<string, string> salaryToSalaryCounterTagNames =
			new Dictionary<string, string>
			{
				{@"AHV-AVS-Salary",@"NumberOf-AHV-AVS-Salary-Tags"},
				{@"UVG-LAA-Salary",@"NumberOf-UVG-LAA-Salary-Tags"},
				{@"UVGZ-LAAC-Salary",@"NumberOf-UVGZ-LAAC-Salary-Tags"},
				{@"KTG-AMC-Salary",@"NumberOf-KTG-AMC-Salary-Tags"},
				{@"BVG-LPP-Salary",@"NumberOf-BVG-LPP-Salary-Tags"},
				{@"FAK-CAF-Salary",@"NumberOf-FAK-CAF-Salary-Tags"},
				{@"TaxSalary",@"NumberOf-TaxSalary-Tags"},
				{@"TaxAnnuity",@"NumberOf-TaxAnnuity-Tags"},
				{@"StatisticSalary",@"NumberOf-StatisticSalaries-Tags"}
			};
	}
}
