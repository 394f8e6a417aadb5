/*
 * Pulls values out of response text made of blocks that are opened by a BEGIN_ line and closed by
 * an END_ line, each followed by the key. Text lookups follow a key path: they collect every block
 * for the first key, search each block for the next key, and once no keys remain they join the
 * lines with newlines. Byte lookups find the first block for one key in raw bytes.
 */
using Quanotra.Banking.Base.Extensions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	public class DataExtractor
	{
		private DataExtractor()
		{
		}

		/// <summary>
		/// Plain left-to-right search for the first position where every pattern byte matches.
		/// Returns -1 when there is no match or when the pattern is longer than the array.
		/// </summary>
		private int IndexOf(byte[] arrayToSearchThrough, byte[] patternToFind)
		{
			if (patternToFind.Length > arrayToSearchThrough.Length)
				return -1;

			for (int i = 0; i <= arrayToSearchThrough.Length - patternToFind.Length; i++)
			{
				bool found = true;

				for (int j = 0; j < patternToFind.Length; j++)
				{
					if (arrayToSearchThrough[i + j] != patternToFind[j])
					{
						found = false;
						break;
					}
				}

				if (found)
				{
					return i;
				}
			}

			return -1;
		}


		public static DataExtractor Instance
		{
			get
			{
				if (DataExtractor.instance == null)
				{
					DataExtractor.instance = new DataExtractor();
				}

				return DataExtractor.instance;
			}
		}

		public string ExtractTextElement(string text, params string[] keys)
		{
			var elements = ExtractTextElements(text, keys);

			if (elements.Count() > 0)
			{
				return elements.ElementAt(0);
			}

			return null;
		}

		public IEnumerable<string> ExtractTextElements(string text, params string[] keys)
		{
			return ExtractTextElements(text.Split('\n'), keys);
		}

		public IEnumerable<string> ExtractTextElements(IEnumerable<string> lines, params string[] keys)
		{
			if (keys == null || keys.Length == 0)
			{
				return new List<string> { string.Join("\n", lines) };
			}

			List<string> elements = new List<string>();
			List<List<string>> innerTexts = new List<List<string>>();
			List<string> innerText = null;
			var startTag = string.Format(CultureInfo.InvariantCulture, "BEGIN_{0}", keys[0]);
			var endTag = string.Format(CultureInfo.InvariantCulture, "END_{0}", keys[0]);
			var addText = false;

			foreach (var line in lines)
			{
				if (line == startTag)
				{
					// Use to extract text until end tag is reached
					addText = true;
					innerText = new List<string>();
				}
				else if (line == endTag)
				{
					addText = false;
					innerTexts.Add(innerText);
				}
				else if (addText)
				{
					innerText.Add(line);
				}
			}

			foreach (var subText in innerTexts)
			{
				// Example: with the lines BEGIN_DATA, BEGIN_SESS_ID, abc, END_SESS_ID, END_DATA
				// and the keys DATA, SESS_ID, this pass collects the three inner lines. The next
				// pass collects abc, and the call with no keys returns "abc".
				elements.AddRange(ExtractTextElements(subText, keys.Skip(1).ToArray()));
			}

			return elements;
		}

		public byte[] ExtractBytes(byte[] text, string key)
		{
			// The start tag includes its newline but the end tag does not. For the bytes BEGIN_X,
			// newline, ab, newline, END_X, the start index is 8 and the end index is 11, so the
			// three bytes ab plus the newline are returned.
			var startTag = string.Format(CultureInfo.InvariantCulture, "BEGIN_{0}\n", key).ToUTF8Bytes();
			var endTag = string.Format(CultureInfo.InvariantCulture, "END_{0}", key).ToUTF8Bytes();

			var startIndex = IndexOf(text, startTag) + startTag.Length;
			var endIndex = IndexOf(text, endTag);

			return text.Skip(startIndex).Take(endIndex - startIndex).ToArray();
		}


		private static DataExtractor instance;
	}
}
