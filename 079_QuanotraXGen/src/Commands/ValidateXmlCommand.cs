/*
 * Validates XML against XSD schemas and records the outcome. Execute picks the text to check,
 * which is either the producer's current document or a file. It builds a schema set from every
 * .xsd in an optional directory and records each schema's namespace-to-path mapping. XmlValidate
 * then reads the text through a validating reader. Errors and warnings are printed to standard
 * error with numbered nearby lines and, where the markup allows, a guessed context in three
 * languages; the result is stored as ok or error in the data items.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;

namespace Quanotra.XGen.Commands
{
	public sealed class ValidateXmlCommand : BaseCommand
	{
		public ValidateXmlCommand()
		{
			this.xsdMapping = new Dictionary<string, string>();
		}

		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string filename = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
				string dir      = parser.DataProvider.EvalExpression(this.Arguments[2], false).TextValue;

				string xml;
				// An empty file name means the document the producer has built so far is validated
				// instead of a file.
				if (filename.Length == 0)
				{
					xml = parser.XmlProducer.Document.ToString(SaveOptions.None);
				}
				else
				{
					xml = File.ReadAllText(filename, System.Text.Encoding.UTF8);
				}

				var resolver = new XmlUrlResolver();

				var schemaSet = new XmlSchemaSet();
				schemaSet.XmlResolver = resolver;
				// The empty handler receives schema errors and warnings and drops them, so they
				// don't throw.
				schemaSet.ValidationEventHandler += (sender, e) =>
				{
				};

				if (dir.Length > 0)
				{
					var files = Directory.GetFiles(dir, "*.xsd");

					foreach (var file in files)
					{
						//	Find the target namespace of the .xsd file :

						string ns = null;

						var schema = File.ReadAllText(file, System.Text.Encoding.UTF8);

						// The namespace is cut out by plain text search. 17 is the length of
						// targetNamespace=", so start is the value's first character and stop is
						// its closing quote. A match at position 0 isn't taken.
						var index = schema.IndexOf("targetNamespace=\"");
						if (index > 0)
						{
							var start = index + 17;
							var stop  = schema.IndexOf('"', start);
							ns = schema.Substring(start, stop - start);
						}
						else
						{
							//	No target namespace has been defined: use the
							//	::xsi:noNamespaceSchemaLocation attribute found in
							//	the XML file to detect which ones matches our .xsd

							var fileName = Path.GetFileName(file);
							var match    = " xsi:noNamespaceSchemaLocation=";

							index = xml.IndexOf(match);
							if (index > 0)
							{
								// Skips the opening quote and keeps the text up to the closing
								// one. The value becomes this schema's key only if it ends with
								// '/' plus this file's name, e.g. schemas/a.xsd for a.xsd.
								ns = xml.Substring(index + match.Length);
								ns = ns.Substring(1, ns.IndexOf('"', 1) - 1);

								if (!ns.EndsWith("/" + fileName))
								{
									ns = null;
								}
							}
						}
						
						if (string.IsNullOrEmpty (ns))
						{
							Console.Error.WriteLine("Incompatible XSD file: {0}", file);
							continue;
						}

						//	Import the .xsd file, making sure its own sub-structure gets
						//	already resolved by creating an intermediate XmlSchemaSet

						if (schemaSet.Contains(ns))
						{
							// A duplicate namespace is only reported; the schema is still added
							// below.
							Console.Error.WriteLine("Duplicate XSD definition for {0} in file {1}", ns, file);
						}

						// Compiling in a separate set resolves the file's own includes and imports
						// before it joins the main set.
						var localSchemaSet = new XmlSchemaSet();
						localSchemaSet.XmlResolver = resolver;
						localSchemaSet.ValidationEventHandler += (sender, e) =>
						{
						};

						localSchemaSet.Add(null, Path.GetFullPath(file));
						localSchemaSet.Compile();

						schemaSet.Add(localSchemaSet);
						
						//	Keep a remapping so that we can map requests for 'XXXXX.xsd'
						//	to the corresponding 'file:///path/to/XXXXX.xsd'
						
						this.xsdMapping[ns] = Path.GetFullPath(file);
					}
				}

				bool isValid = this.XmlValidate(xml, schemaSet);
				parser.DataProvider.Items["$validation-result$"] = new DataItem(isValid ? "ok" : "error");
			}
		}

		protected override string GetRegexSource()
		{
			return @"validate xml (?:document|file " + TokenOrString + @")(?:| using xsd from " + TokenOrString + ")" + @"\s*$";
		}
		
		private bool XmlValidate(string xml, XmlSchemaSet schemaSet)
		{
			var settings = new XmlReaderSettings();

			var bufferErrors   = new StringBuilder();
			var bufferWarnings = new StringBuilder();

			settings.Schemas          = schemaSet;
			settings.ValidationType   = System.Xml.ValidationType.Schema;
			// ProcessSchemaLocation lets the reader follow schema location hints inside the XML;
			// ReportValidationWarnings sends warnings to the handler as well as errors.
			settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation;
			settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;

			string[] lines = null;

			settings.ValidationEventHandler += (sender, args) =>
			{
				// A schema that couldn't be fetched over the network shows up as an inner
				// WebException, and its message is recorded as an error whatever the severity.
				if ((args.Exception != null) &&
					(args.Exception.InnerException != null) &&
					(args.Exception.InnerException is WebException))
				{
					bufferErrors.AppendLine(args.Exception.InnerException.Message.Replace("\n", "\r\n"));
				}

				// The XML is split into lines only once, on the first event, and reused for later
				// events.
				if (lines == null)
				{
					lines = Regex.Split(xml, "\r\n|\r|\n");
				}
				
				// The reader's line number is one-based, so one is subtracted to index the array;
				// six lines are shown on each side.
				var adjascentText = this.GetAdjascentText (lines, args.Exception.LineNumber-1, 6);
				// The Brirelio markers are tried first; the ISEL guess is used only when that
				// finds nothing.
				var semanticText  = GuessBrirelioContextIfAny (lines, args.Exception.LineNumber-1)
									?? GuessIselContextIfAny (lines, args.Exception.LineNumber-1);
				
				// Errors and warnings share one layout but go to separate buffers. The '|'
				// separators become line breaks, so each language sits on its own line.
				switch (args.Severity)
				{
					case System.Xml.Schema.XmlSeverityType.Error:
						bufferErrors.AppendLine(args.Message.Replace("\n", "\r\n"));
						if (semanticText != null)
						{
							bufferErrors.AppendLine (semanticText.Replace ("|", "\r\n"));
							bufferErrors.AppendLine("----------------------------------");
						}
						bufferErrors.AppendLine("XML near the error:");
						bufferErrors.AppendLine(adjascentText);
						break;
					
					case System.Xml.Schema.XmlSeverityType.Warning:
						bufferWarnings.AppendLine(args.Message.Replace("\n", "\r\n"));
						if (semanticText != null)
						{
							bufferWarnings.AppendLine (semanticText.Replace ("|", "\r\n"));
							bufferWarnings.AppendLine("----------------------------------");
						}
						bufferWarnings.AppendLine("XML near the error:");
						bufferWarnings.AppendLine(adjascentText);
						break;
				}
			};

			// The custom resolver is used only when some schema mapping exists; otherwise the
			// reader resolves locations its default way.
			if (this.xsdMapping.Count > 0)
			{
				settings.XmlResolver = new LocalXmlResolver (this);
			}

			var stream    = new StringReader(xml);
			var xmlReader = XmlReader.Create(stream, settings);

			// Reading to the end is what drives validation; problems arrive through the handler
			// above.
			while (xmlReader.Read())
			{
			}

			if (bufferErrors.Length > 0)
			{
				Console.Error.WriteLine("ERROR: XML is invalid");
			}

			// Warnings are printed before errors, and only errors make the result false.
			if (bufferWarnings.Length > 0)
			{
				Console.Error.WriteLine("Summary of XML Validation Warnings");
				Console.Error.WriteLine("----------------------------------");
				Console.Error.WriteLine(bufferWarnings.ToString());
			}

			if (bufferErrors.Length > 0)
			{
				Console.Error.WriteLine("Summary of XML Validation Errors");
				Console.Error.WriteLine("--------------------------------");
				Console.Error.WriteLine(bufferErrors.ToString());

				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Walks upward from the line above the error, looking for a declaration opening tag, then
		/// reads the first and last name from the lines below it. Returns null when no tag is found
		/// or either name is missing.
		/// </summary>
		private static string GuessIselContextIfAny(string[] lines, int lineNumber)
		{
			//	Go up until we find either DeclarationContributable (= error in DC)
			//	or other stuff (= unknown context)
			
			for (int i = lineNumber; --i >= 0; )
			{
				if (lines[i].Contains("<ISEL_LR_2_0:declarationContribuable>"))
				{
					string firstName = FindXmlValue (lines, i+1, "<ISEL_LR_1_03:prenomPersonne>");
					string lastName  = FindXmlValue (lines, i+1, "<ISEL_LR_1_03:nomPersonne>");
					
					if ((firstName == null) ||
						(lastName == null))
					{
						break;
					}
					
					// The text holds English, French and German versions separated by '|'.
					return string.Format ("Problem probably related to {0} {1}.|Problème vraisemblablement lié à {0} {1}.|Problem wahrscheinlich mit {0} {1} verbunden.", firstName, lastName);
				}
			}

			return null;
		}

		/// <summary>
		/// Walks upward from the line above the error and stops at the first line carrying a known
		/// marker, checked on each line as person, institutions, staff, company description. Person
		/// yields names, and company description yields a fixed text. Staff, a person without both
		/// names, or reaching the top yields null.
		/// </summary>
		private static string GuessBrirelioContextIfAny(string[] lines, int lineNumber)
		{
			//	Go up until we find either employee (= error in salary) or
			//	instiutions (= error in wage statement)
			
			for (int i = lineNumber; --i >= 0; )
			{
				if (lines[i].Contains("<sd:Person>"))
				{
					string firstName = FindXmlValue (lines, i+1, "<sd:Firstname>");
					string lastName  = FindXmlValue (lines, i+1, "<sd:Lastname>");
					
					if ((firstName == null) ||
						(lastName == null))
					{
						break;
					}
					
					return string.Format ("Problem probably related to {0} {1}.|Problème vraisemblablement lié à {0} {1}.|Problem wahrscheinlich mit {0} {1} verbunden.", firstName, lastName);
				}
				if (lines[i].Contains("<sd:Institutions>"))
				{
					//	Go up until we find ::TaxAtSource
					
					for (int j = lineNumber; --j >= 0; )
					{
						if (lines[j].Contains("</sd:TaxAtSource>"))
						{
							//	Inside a segment that was already defined: skip it
							
							break;
						}
						if (lines[j].Contains("<sd:TaxAtSource "))
						{
							string tax = FindXmlValue (lines, j+1, "<sd:CantonID>");
							
							if (tax != null)
							{
								return string.Format ("Problem probably related to Tax at Source {0}.|Problème vraisemblablement lié à l'impôt à la source {0}.|Problem wahrscheinlich mit Quellensteuer {0} verbunden.", tax);
							}
						}
					}
					
					// Reached when no enclosing TaxAtSource with a canton was found.
					return "Problem probably related to an institution.|Problème vraisemblablement lié à une institution.|Problem wahrscheinlich mit einer Kasse oder Intitution verbunden.";
				}
				if (lines[i].Contains("<sd:Staff>"))
				{
					//	Reached the outer bounds: skip this one.
					
					break;
				}
				if (lines[i].Contains("<sd:CompanyDescription>"))
				{
					//	Company information: we can stop our search now.
					
					return "Problem probably related to company definition.|Problème probablement lié à la définition de l'entreprise.|Problem wahrscheinlich mit der Definition des Unternehmens verbunden.";
				}
			}

			return null;
		}

		/// <summary>
		/// Scans forward from index for a line containing the element and returns the decoded text
		/// between it and the next '&lt;' on that line. '
		/// &lt;sd:Firstname&gt;Foo&lt;/sd:Firstname&gt;' gives i=2+14=16, k=19 and 'Foo'. An
		/// element at column 0, or one with no later '&lt;', is passed over, and null is returned
		/// when no line qualifies.
		/// </summary>
		private static string FindXmlValue(string[] lines, int index, string element)
		{
			for (; index < lines.Length; index++)
			{
				string line = lines[index];

				int i = line.IndexOf (element);

				if (i > 0)
				{
					int j = element.Length;
					i += j;
					
					int k = line.IndexOf ("<", i);
			
					if (k > 0)
					{
						return XmlDecode (line.Substring (i, k-i));
					}
				}
			}

			return null;
		}

		private static string XmlDecode(string value)
		{
			// &amp; is replaced last so that "&amp;lt;" becomes "&lt;" rather than "<".
			return value.Replace ("&lt;", "<").Replace ("&gt;", ">").Replace ("&quot;", "\"").Replace ("&apos;", "'").Replace ("&amp;", "&");
		}

		private string GetAdjascentText(string[] lines, int lineNumber, int range)
		{
			// Clamps the window to the array: with range 6 and lineNumber 10 in a long file, lo=4
			// and hi=16, which gives 13 lines.
			var lo = System.Math.Max (0, lineNumber - range);
			var hi = System.Math.Min (lineNumber + range, lines.Length-1);
			
			var result = new StringBuilder ();
			
			for (int i = lo; i <= hi; i++)
			{
				result.Append (i+1);
				// Each line number is followed by hi/10 - lo/10 + 1 spaces, the same count on
				// every line; lo=4 and hi=16 give two.
				for (int n = lo/10; n < hi/10+1; n++)
				{
					result.Append (" ");
				}
				result.AppendLine (lines[i]);
			}

			return result.ToString ();
		}

		/// <summary>
		/// Sends schema requests to the local .xsd files recorded in the host's mapping.
		/// </summary>
		private class LocalXmlResolver : XmlUrlResolver
		{
			public LocalXmlResolver(ValidateXmlCommand host)
			{
				this.host = host;
			}
			
			public override System.Uri ResolveUri(Uri baseUri, string relativeUri)
			{
				var uri = base.ResolveUri (baseUri, relativeUri);
				
				int pos;
				
				// The part before the last '/' is looked up as a namespace, then the whole URI as
				// a recorded location. A hit becomes a file URI with backslashes turned into
				// slashes. A miss, or no '/' past the first character, keeps the base result.
				pos = relativeUri.LastIndexOf ('/');

				if (pos > 0)
				{
					var ns = relativeUri.Substring (0, pos);
					var fn = relativeUri.Substring (pos+1);

					string local;
					if (this.host.xsdMapping.TryGetValue (ns, out local)
						|| this.host.xsdMapping.TryGetValue (relativeUri, out local))
					{
						return new System.Uri ("file://" + local.Replace ('\\', '/'));
					}
				}

				return uri;
			}
			
			private readonly ValidateXmlCommand host;
		}

		/// <summary>
		/// Maps a namespace, or a no-namespace location, to a full .xsd path. It lives on the
		/// instance, so entries from earlier executions stay and later files overwrite equal keys.
		/// </summary>
		private readonly Dictionary<string, string> xsdMapping;
	}
}
