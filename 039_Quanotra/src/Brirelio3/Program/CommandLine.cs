/*
 * Reads named options written as -name=value from the process command line and turns them into
 * typed values: folders, files, strings, values picked from a fixed string map, and an optional
 * owner window handle. Each public getter passes its option name to a private helper, which calls
 * GetArgumentValue and then either converts the text or throws InvalidUsageException when a
 * required option is absent or its value is not in the map. Mode and language fall back to
 * defaults when absent, and the owner yields null instead of throwing. Nothing is cached, so every
 * call scans the arguments again.
 */
using Quanotra.Brirelio.Program;
using Quanotra.Brirelio3.Engine;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Program
{
	static class CommandLine
	{
		public static DirectoryInfo GetCasesFolder()
		{
			return GetFolder(CommandLine.optionCasesFolder);
		}

		public static BrirelioEngineMode GetMode()
		{
			var mapping = new Dictionary<string, BrirelioEngineMode>() {
				{ "production",	BrirelioEngineMode.Production },
				{ "test",		BrirelioEngineMode.Test },
			};

			// When -mode is absent, Production is returned, but an unknown value such as
			// "-mode=debug" still throws.
			return GetEnum(CommandLine.optionMode, mapping, BrirelioEngineMode.Production);
		}

		public static Language GetLanguage()
		{
			var mapping = new Dictionary<string, Language>() {
				{ "de", Language.German },
				{ "fr", Language.French },
			};

			// A missing -language gives French. Keys use the dictionary's default case-sensitive
			// comparer, so "-language=DE" is rejected.
			return GetEnum(CommandLine.optionLanguage, mapping, Language.French);
		}

		public static Command GetCommand()
		{
			var mapping = new Dictionary<string, Command>() {
				{ "browse",				Command.Browse },
				{ "createCase",			Command.CreateCase },
				{ "backgroundExecution",Command.BackgroundExecution },
				{ "generateSummaryFile",Command.GenerateSummaryFile },
				{ "generateBarCode",	Command.GenerateBarCode },
			};

			// This has no default, so a missing or unknown -command throws.
			return GetEnum(CommandLine.optionCommand, mapping);
		}

		public static FileInfo GetOutputFile()
		{
			return GetFile(CommandLine.optionOutputFile);
		}

		public static FileInfo GetSummaryFile()
		{
			return GetFile(CommandLine.optionSummaryFile);
		}

		public static DirectoryInfo GetOutputFolder()
		{
			return GetFolder(CommandLine.optionOutputFolder);
		}

		public static FileInfo GetInputFile()
		{
			return GetFile(CommandLine.optionInputFile);
		}

		public static CaseType GetCaseType()
		{
			var mapping = new Dictionary<string, CaseType>() {
				{ "EivDeclaration",			CaseType.EivDeclaration },
				{ "PivDeclaration",			CaseType.PivDeclaration },
				{ "PivSynchronization",		CaseType.PivSynchronization },
			};

			return GetEnum(CommandLine.optionCaseType, mapping);
		}

		public static ExternalOwner GetExternalOwner()
		{
			var text = CommandLine.GetArgumentValue(CommandLine.optionOwner);
			ExternalOwner owner = null;
			if (text != null)
			{
				// The text is parsed as bare hexadecimal with no "0x" prefix, so "-owner=1A2B"
				// gives handle 6699.
				if (long.TryParse(text, System.Globalization.NumberStyles.HexNumber,
					System.Globalization.CultureInfo.InvariantCulture, out long handle)
					&& (handle > 0))
				{
					// Zero, negative or unparsable values leave owner null without any error, the
					// same result as an absent option.
					owner = new ExternalOwner(new IntPtr(handle));
				}
			}
			return owner;
		}

		public static string GetPersonIndex()
		{
			return CommandLine.GetString(CommandLine.optionPersonIndex);
		}

		public static ImageFormat GetOutputFormat()
		{
			var mapping = new Dictionary<string, ImageFormat>() {
				{ "bmp",		ImageFormat.Bmp },
				{ "gif",		ImageFormat.Gif },
				{ "png",		ImageFormat.Png },
			};

			// ImageFormat is not an enum, but GetEnum is generic and works with any value type
			// held in the map.
			return GetEnum(CommandLine.optionOutputFormat, mapping);
		}

		public static string GetCaseId()
		{
			return CommandLine.GetString(CommandLine.optionCaseId);
		}

		/// <summary>
		/// Only the DirectoryInfo object is built, and the folder's existence is not checked here.
		/// GetFile behaves the same way.
		/// </summary>
		static DirectoryInfo GetFolder(string option)
		{
			var value = CommandLine.GetArgumentValue(option);

			if (value == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}
			else
			{
				return new DirectoryInfo(value);
			}
		}

		static FileInfo GetFile(string option)
		{
			var value = CommandLine.GetArgumentValue(option);

			if (value == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}
			else
			{
				return new FileInfo(value);
			}
		}

		/// <summary>
		/// This is the required form: a missing option and an unknown value both throw.
		/// </summary>
		static T GetEnum<T>(string option, IDictionary<string, T> mapping)
		{
			var value = CommandLine.GetArgumentValue(option);

			if (value == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}
			else if (!mapping.ContainsKey(value))
			{
				throw new InvalidUsageException("Unknown value given for option -" + option);
			}
			else
			{
				return mapping[value];
			}
		}

		/// <summary>
		/// The default applies only when the option is absent, not when its value is unrecognised.
		/// </summary>
		static T GetEnum<T>(string option, IDictionary<string, T> mapping, T defaultValue)
		{
			var value = CommandLine.GetArgumentValue(option);

			if (value == null)
			{
				return defaultValue;
			}
			else if (!mapping.ContainsKey(value))
			{
				throw new InvalidUsageException("Unknown value given for option -" + option);
			}
			else
			{
				return mapping[value];
			}
		}

		static string GetString(string option)
		{
			var value = CommandLine.GetArgumentValue(option);

			if (value == null)
			{
				throw new InvalidUsageException("-" + option + " option is missing");
			}
			else
			{
				return value;
			}
		}

		static string GetArgumentValue(string name)
		{
			var prefix = "-" + name + "=";
			// The prefix includes "=", so "-mode" alone or "-modeX=1" does not match "-mode=".
			// Only the first matching argument counts when an option is repeated.
			var parameter = Environment.GetCommandLineArgs().FirstOrDefault(arg => arg.StartsWith(prefix));
			string result = null;

			// A found argument always contains at least the prefix, so this acts as a null check.
			// "-caseId=" with nothing after it yields an empty string, not null, and passes the
			// required-option checks.
			if (!string.IsNullOrEmpty(parameter))
			{
				result = parameter.Substring(prefix.Length);
			}

			return result;
		}


		/// <summary>
		/// These are the option names as matched after the leading "-", compared case-sensitively.
		/// </summary>
		static readonly string optionMode = "mode";
		static readonly string optionCasesFolder = "casesFolder";
		static readonly string optionLanguage = "language";
		static readonly string optionCommand = "command";
		static readonly string optionOutputFolder = "outputFolder";
		static readonly string optionOutputFile = "outputFile";
		static readonly string optionSummaryFile = "summaryFile";
		static readonly string optionInputFile = "inputFile";
		static readonly string optionCaseType = "caseType";
		static readonly string optionCaseId = "caseId";
		static readonly string optionOwner = "owner";
		static readonly string optionOutputFormat = "outputFormat";
		static readonly string optionPersonIndex = "personIndex";
	}


	/// <summary>
	/// This exception is thrown by the helpers above for missing options or values not in a map.
	/// </summary>
	[Serializable]
	public sealed class InvalidUsageException : Exception
	{
		public InvalidUsageException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Wraps a raw window handle taken from -owner so it can be passed wherever an IWin32Window
	/// owner is expected.
	/// </summary>
	public sealed class ExternalOwner : IWin32Window
	{
		private readonly IntPtr handle;
		public ExternalOwner(IntPtr handle)
		{
			this.handle = handle;
		}
		public IntPtr Handle => handle;
	}
}
