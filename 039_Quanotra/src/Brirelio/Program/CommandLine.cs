/*
 * Reads named options of the form -name=value from the process command line, or from a supplied
 * array, and turns them into typed settings: folders, files, enum values, strings, a window handle
 * wrapper and a flag. Each public getter names one option constant and hands it to a shared
 * helper, and every helper finds the text through GetArgumentValue. Required options raise
 * InvalidUsageException when absent or not recognised, while the mode, language, owner and log
 * options fall back to a default or null. The array is fixed at construction and only read
 * afterwards, so getters can be called in any order and repeatedly.
 */
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Brirelio.Program
{
	class CommandLine
	{
		public CommandLine()
		{
			this.args = System.Environment.GetCommandLineArgs();
		}

		public CommandLine(string[] args)
		{
			this.args = args;
		}

		public override string ToString()
		{
			return string.Join(" ", this.args);
		}
		
		public DirectoryInfo GetCasesFolder()
		{
			return this.GetFolder(CommandLine.optionCasesFolder);
		}

		public BrirelioMode GetMode()
		{
			// The mode defaults to Production when omitted.
			return this.GetEnum<BrirelioMode>(CommandLine.optionMode, BrirelioMode.Production);
		}
		
		public Language GetLanguage()
		{
			// Language codes go through the fixed two-entry mapping, matched case-sensitively:
			// "-language=de" gives German, "-language=DE" throws, and an absent option gives
			// French.
			return this.GetEnum(CommandLine.optionLanguage, CommandLine.languageMapping, Language.French);
		}

		public Command GetCommand()
		{
			return this.GetEnum<Command>(CommandLine.optionCommand);
		}

		public FileInfo GetOutputFile()
		{
			return this.GetFile(CommandLine.optionOutputFile);
		}

		public FileInfo GetSummaryFile()
		{
			return this.GetFile(CommandLine.optionSummaryFile);
		}

		public DirectoryInfo GetOutputFolder()
		{
			return this.GetFolder(CommandLine.optionOutputFolder);
		}

		public FileInfo GetInputFile()
		{
			return this.GetFile(CommandLine.optionInputFile);
		}

		public CaseType GetCaseType()
		{
			return this.GetEnum<CaseType>(CommandLine.optionCaseType);
		}

		public ExternalOwner GetExternalOwner()
		{
			// The owner is optional and given as a bare hex number, e.g. "-owner=1A2B" becomes
			// handle 6699; text with a "0x" prefix, unparsable text, zero or a negative value all
			// end in null.
			string argument = this.GetArgumentValue(CommandLine.optionOwner);

			IntPtr handle = IntPtr.Zero;

			if (argument != null)
			{
				System.Globalization.NumberStyles numberStyle = System.Globalization.NumberStyles.HexNumber;
				System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

				long value;
				if (long.TryParse(argument, numberStyle, culture, out value))
				{
					if (value > 0)
					{
						handle = new IntPtr(value);
					}
				}
			}

			if (handle == IntPtr.Zero)
			{
				return null;
			}

			return new ExternalOwner(handle);
		}

		public string GetPersonIndex()
		{
			return this.GetString(optionPersonIndex);
		}
		
		public ImageFormat GetOutputFormat()
		{
			// Keys are lowercase and matched exactly, and this overload has no default, so a
			// missing -outputFormat throws.
			Dictionary<string, ImageFormat> mapping = new Dictionary<string, ImageFormat>()
			{
				{ "bmp", ImageFormat.Bmp },
				{ "gif", ImageFormat.Gif },
				{ "png", ImageFormat.Png },
			};
			return this.GetEnum<ImageFormat>(CommandLine.optionOutputFormat, mapping);
		}

		public string GetCaseId()
		{
			return this.GetString(optionCaseId);
		}
		
		public FileInfo GetLogFile()
		{
			string argument = this.GetArgumentValue(optionLogFile);
			// Unlike the other file options the log file is optional and yields null instead of
			// throwing.
			return argument == null ? null : new FileInfo(argument);
		}

		public bool IsFinal()
		{
			// Presence alone sets the flag; no value is needed.
			return this.IsOptionPresent(CommandLine.optionFinal);
		}
		
		private DirectoryInfo GetFolder(string option)
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}
			
			return new DirectoryInfo(argument);
		}

		private FileInfo GetFile(string option)
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}

			return new FileInfo(argument);
		}

		
		/// <summary>
		/// Maps option text through a caller-supplied table; both a missing option and a key absent
		/// from the table throw.
		/// </summary>
		private T GetEnum<T>(string option, IDictionary<string, T> mapping)
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}

			if (!mapping.ContainsKey(argument))
			{
				throw new InvalidUsageException("Unknown value given for option -" + option);
			}

			return mapping[argument];
		}

		private T GetEnum<T>(string option, IDictionary<string, T> mapping, T defaultValue)
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				return defaultValue;
			}
			else if (!mapping.ContainsKey(argument))
			{
				throw new InvalidUsageException("Unknown value given for option -" + option);
			}
			else
			{
				return mapping[argument];
			}
		}

		/// <summary>
		/// Parses enum names ignoring case, so "-command=RUN" and "-command=run" give the same
		/// member; numeric text also parses through Enum.TryParse. With no default a missing option
		/// throws.
		/// </summary>
		private T GetEnum<T>(string option, T? defaultValue = null) where T : struct
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				if (defaultValue.HasValue)
				{
					return defaultValue.Value;
				}
				else
				{
					throw new InvalidUsageException("-" + option + " option is missing");
				}
			}
			else
			{
				T result;
				if (!Enum.TryParse<T>(argument, ignoreCase: true, result: out result))
				{
					throw new InvalidUsageException("Unknown value given for option -" + option);
				}

				return result;
			}
		}

		private string GetString(string option)
		{
			string argument = this.GetArgumentValue(option);

			if (argument == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}

			return argument;
		}

		private string GetArgumentValue(string name)
		{
			string prefix = "-" + name + "=";

			// Only the first argument with a matching prefix counts, and the option name itself is
			// compared case-sensitively. Requiring the "=" keeps "-outputFile=" from matching
			// "-outputFolder=".
			string arg = this.args.FirstOrDefault(a => a.StartsWith(prefix));

			string argument = null;

			// An argument that is just "-name=" yields an empty string, not null, so callers treat
			// it as present.
			if (!string.IsNullOrEmpty(arg))
			{
				argument = arg.Substring(prefix.Length);
			}

			return argument;
		}

		private bool IsOptionPresent(string name)
		{
			string prefix = "-" + name;

			// Without the "=" in the prefix, any argument starting with "-final" counts, including
			// "-final=no".
			string arg = this.args.FirstOrDefault(a => a.StartsWith(prefix));

			return !string.IsNullOrEmpty(arg);
		}

		/// <summary>
		/// Holds the raw arguments in their given order, read only by the two prefix lookups.
		/// </summary>
		readonly string[] args;

		const string optionMode          = "mode";
		const string optionCasesFolder   = "casesFolder";
		const string optionLanguage      = "language";
		const string optionCommand       = "command";
		const string optionOutputFolder  = "outputFolder";
		const string optionOutputFile    = "outputFile";
		const string optionSummaryFile   = "summaryFile";
		const string optionInputFile     = "inputFile";
		const string optionCaseType      = "caseType";
		const string optionCaseId        = "caseId";
		const string optionOwner         = "owner";
		const string optionOutputFormat  = "outputFormat";
		const string optionPersonIndex   = "personIndex";
		const string optionLogFile       = "log";
		const string optionFinal         = "final";

		static readonly Dictionary<string, Language> languageMapping = new Dictionary<string, Language>
		{
			{ "de", Language.German },
			{ "fr", Language.French },
		};
	}

	/// <summary>
	/// Raised by CommandLine for a missing required option or an unrecognised value; the message
	/// names the option with its leading dash.
	/// </summary>
	public sealed class InvalidUsageException : Exception
	{
		public InvalidUsageException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Wraps a raw window handle so it can be passed wherever an IWin32Window owner is expected.
	/// </summary>
	public sealed class ExternalOwner : System.Windows.Forms.IWin32Window
	{
		public ExternalOwner(IntPtr handle)
		{
			this.handle = handle;
		}
		
		public IntPtr Handle
		{
			get
			{
				return this.handle;
			}
		}

		readonly IntPtr handle;
	}
}
