/*
 * Reads v11 payment files into notifications, one notification per fixed-width record, with each
 * record handed to V11Generator. Parse walks the files and reports progress. ParseFile decodes
 * each file as Windows-1252, hashes the text with SHA-256 and splits it into lines. ParseLine then
 * builds each notification, whose identification is that hash plus the line's position. When a
 * file has no usable line breaks, ExtractLines cuts records by length, finding where the next
 * record starts from its code digits or from a currency at offset 42.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
	internal class BvrV11Parser
	{

		/// <summary>
		/// A file that throws while being parsed adds no notifications: it is listed as ignored
		/// with the Invalid error and logged, and the remaining files are still processed.
		/// </summary>
		public IParsingResult<IBvrNotification> Parse(IUserConfig config, IEnumerable<IFile> files, Action<double> onProgression)
		{
			IEnumerable<IBvrNotification> bvrs = new List<IBvrNotification>();
			var ignoredFiles = new List<IParsingFileError>();

			files.Progress(
				onProgression,
				file =>
				{
					try
					{
						bvrs = bvrs.Concat(this.ParseFile(config, file)).ToList();
					}
					catch (Exception ex)
					{
						ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Invalid.ToString(), false));
						InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid v11 format and is ignored", file.FileName);
						InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
					}
				}
				);

			return new ParsingResult<IBvrNotification>(bvrs, ignoredFiles);
		}

		private IEnumerable<IBvrNotification> ParseFile(IUserConfig config, IFile file)
		{
			var fileContent = file.Content.ToWin1252String();
			var encoder = InterfaceProvider.Provide<IHashEncoder>();

			var fileId = encoder.EncodeWithSha256(fileContent);
			var lines = this.ParseLines(fileContent);

			var defaultState = new Tuple<int, IEnumerable<IBvrNotification>>(0, new List<IBvrNotification>());

			InterfaceProvider.Provide<ILogger>().WriteLine(config, String.Format(CultureInfo.InvariantCulture, "Business::Bvr - Parsing file {0}", file.FileName));

			// Lines starting with 98 or 99 are dropped before numbering, so the index counts only
			// kept records from 0; for example, the third kept line gets hash-2. Aggregate runs
			// eagerly, so every ParseLine call, and any exception it throws, happens inside
			// ParseFile.
			return lines
				.Where(line => !string.IsNullOrEmpty(line) && line.Substring(0, 2) != "99" && line.Substring(0, 2) != "98") //No CashManagement header type
				.Aggregate(defaultState, (acc, line) =>
				{
					var index = acc.Item1;
					var notifications = acc.Item2;

					var current = new List<IBvrNotification>() { this.ParseLine(config, file.FileName, fileId, index, line) };

					return new Tuple<int, IEnumerable<IBvrNotification>>(index + 1, notifications.Concat(current));
				})
				.Item2;
		}

		/// <summary>
		/// Allowed digits for each of the first three positions of a type 3 record code, used to
		/// decide whether a record starts at a given offset.
		/// </summary>
		private readonly string[] Type3TransactionTypeDigit1 = new string[] { "0", "1", "9" };
		private readonly string[] Type3TransactionTypeDigit2 = new string[] { "0", "1", "2", "3", "9" };
		private readonly string[] Type3TransactionTypeDigit3 = new string[] { "2", "5", "8", "9" };

		private IEnumerable<string> ParseLines(string content)
		{
			// All LF characters are removed and each CR becomes CRLF. CRLF and CR-only files
			// therefore split into lines, while a file with only LF breaks, or none, stays a
			// single string.
			content = content.Replace("\n", "").Replace("\r", "\r\n"); //some file doesn't take the CrLf only Lf by default, so we need to convert it
			IEnumerable<string> result = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

			// A single line is treated as several records run together and is cut apart by length.
			if (result.Count() == 1)
			{
				result = this.ExtractLines(result.ElementAt(0));
			}

			return result;
		}

		//in some cases, the document is only a list of bvr but no LfCr is split
		//in that case type3 we know that the next line should start with "01X" or "02X"
		//and for type4 the currency is at the index [42:45] and can be CHF or EUR
		private IEnumerable<string> ExtractLines(string content)
		{
			// Each record is sized from the text at its start. If the first 50 characters look
			// like type 4, the record is 200 characters long; otherwise it is measured as type 3.
			var index = 0;
			while (index < content.Length)
			{
				var characterToTake = 0;
				if (this.IsType4(content.Substring(index, 50)))
				{
					characterToTake = 200;
				}
				else
				{
					characterToTake = this.GetCurrentType3TransactionLength(content.Substring(index));
				}

				var lastIndex = index;
				index += characterToTake;
				yield return content.Substring(lastIndex, characterToTake);
			}
		}

		//Transaction type 3 can have a length of 98, 100, 126 or 128
		private int GetCurrentType3TransactionLength(string content)
		{
			// Candidate lengths are tried from shortest to longest. For example, if offset 98
			// holds 012, the record is 98 characters long even if offset 100 also looks valid.
			// When no candidate fits, the rest of the content becomes one final record.
			if (this.IsNextHeaderRecognized(content, 98))
			{
				return 98;
			}

			if (this.IsNextHeaderRecognized(content, 100))
			{
				return 100;
			}

			if (this.IsNextHeaderRecognized(content, 126))
			{
				return 126;
			}

			if (this.IsNextHeaderRecognized(content, 128))
			{
				return 128;
			}

			return content.Length;
		}

		private bool IsNextHeaderRecognized(string content, int startIndex)
		{
			if (content.Length >= startIndex + 3)
			{
				var transactionTypeDigit1 = content.Substring(startIndex, 1);
				var transactionTypeDigit2 = content.Substring(startIndex + 1, 1);
				var transactionTypeDigit3 = content.Substring(startIndex + 2, 1);

				if (this.Type3TransactionTypeDigit1.Contains(transactionTypeDigit1)
					&& this.Type3TransactionTypeDigit2.Contains(transactionTypeDigit2)
					&& this.Type3TransactionTypeDigit3.Contains(transactionTypeDigit3))
				{
					return true;
				}
				else
				{
					//or it is type 4 of transaction (only type of transactionn that is 200 character length)
					return this.IsType4(content.Substring(startIndex));
				}
			}
			return false;
		}

		private bool IsType4(string line)
		{
			if (line.Length < 45) { return false; }

			var currency = line.Substring(42, 3);

			if (currency == "CHF" || currency == "EUR")
			{
				return true;
			}

			return false;
		}

		private IBvrNotification ParseLine(IUserConfig config, string fileName, string fileId, int lineNo, string line)
		{
			var encoder = InterfaceProvider.Provide<IHashEncoder>();
			var identification = fileId + '-' + lineNo.ToString();

			if (line.Length <= 128)
			{
				return new V11Generator().GenerateFromType3Line(config, identification, fileName, line);
			}
			else
			{
				return new V11Generator().GenerateFromType4Line(config, identification, fileName, line);
			}
		}
	}
}
