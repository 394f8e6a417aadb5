/*
 * Loads CSV data into DataTable objects and "key: value" settings into a DataItemCollection, from
 * either a file path or a stream. ReadText decodes the rest of the stream and strips a leading
 * byte-order mark. ReadCsv then calls SplitRow repeatedly with one shared cursor and takes the
 * first row as the column names. ReadSettings walks the non-blank lines yielded by SplitLines.
 */
namespace Quanotra.XGen
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Data;
	using System.Text;

	public static class IO
	{
		public static DataTable ReadCsv(string path, CsvFormat format)
		{
			using (var stream = new FileStream (path, FileMode.Open, FileAccess.Read))
			{
				return  IO.ReadCsv (stream, format);
			}
		}

		public static DataTable ReadCsv(Stream stream, CsvFormat format)
		{
			// pos is the cursor shared with SplitRow across calls; each call leaves it after the
			// row it read.
			int pos = 0;
			var text = IO.ReadText (stream, format.Encoding);
			var cols = IO.SplitRow (text, ref pos, format);
			var table = new DataTable ();

			foreach (var c in cols)
			{
				table.Columns.Add (c);
			}

			while (true)
			{
				// SplitRow returns an empty array once only spaces and line breaks remain, which
				// ends the table.
				var values = IO.SplitRow (text, ref pos, format);
				if ((values == null) ||
					(values.Length == 0))
				{
					break;
				}

				// A row shorter than the header leaves its trailing cells null; a longer row makes
				// CopyTo throw.
				var all = new object[cols.Length];
				values.CopyTo (all, 0);

				table.Rows.Add (all);
			}

			return table;
		}

		/// <summary>
		/// Crée une table DataTable à partir des noms entêtes et d'un tableau de chaînes de caractères séparées par des ";"
		/// </summary>
		public static DataTable CreateTable(string[] headers, string[] lines)
		{
			var table = new DataTable ();

			foreach (var c in headers)
			{
				table.Columns.Add (c);
			}

			foreach (var line in lines)
			{
				// The separator is fixed at ';' here, unlike in ReadCsv, and quotes get no special
				// handling.
				var separator = new char[] { ';' };
				var values = line.Split (separator);

				if ((values == null) ||
					(values.Length == 0))
				{
					break;
				}

				var all = new object[headers.Length];
				values.CopyTo (all, 0);

				table.Rows.Add (all);
			}

			return table;
		}

		public static DataItemCollection ReadSettings(string path)
		{
			using (var stream = new FileStream (path, FileMode.Open, FileAccess.Read))
			{
				return IO.ReadSettings (stream);
			}
		}

		public static DataItemCollection ReadSettings(Stream stream)
		{
			var text = IO.ReadText (stream, Encoding.UTF8);
			var items = new DataItemCollection ();

			foreach (var line in IO.SplitLines (text))
			{
				// Comment prefixes are matched without trimming, so an indented # line must still
				// contain ':'.
				if ((line.StartsWith ("#")) ||
					(line.StartsWith ("//")) ||
					(line.StartsWith ("-")))
				{
					continue;
				}

				// Splits at the first colon, so values may contain colons: "url: a:b" gives the
				// key url and the value a:b.
				int pos = line.IndexOf (':');

				if (pos < 0)
				{
					throw new FormatException ("Invalid settings line : " + line);
				}

				var key   = line.Substring (0, pos).Trim ();
				var value = line.Substring (pos + 1).Trim ();

				//	tag values with their key name
				items[key] = new DataItem(value)
				{
					Name = key
				};
			}

			return items;
		}

		public static string[] SplitRow(string source, ref int pos, CsvFormat format)
		{
			var values = new List<string> ();
			var value = new StringBuilder ();
			bool quoted = false;
			// cellStart stays true until a cell gets content, so leading spaces are dropped, even
			// just inside an opening quote.
			bool cellStart = true;
			char separator = format.FieldSeparator[0];

			// Skips spaces and line breaks before the row, which drops blank lines and the LF of a
			// CRLF left by the previous call.
			while (pos < source.Length)
			{
				char c = source[pos];

				if ((c != ' ') &&
					(c != '\n') &&
					(c != '\r'))
				{
					break;
				}

				pos++;
			}

			// With nothing left, the empty array is the caller's end-of-data signal.
			if (pos >= source.Length)
			{
				return values.ToArray ();
			}

			while (pos < source.Length)
			{
				char c = source[pos++];

				// An opening quote at the start of a cell and every closing quote are dropped,
				// while a quote that reopens mid-cell is kept, so "a""b" reads as a"b.
				if (c == '"')
				{
					quoted = !quoted;

					// A closing quote that is the last character of the source ends the row.
					if ((!quoted) &&
						(pos >= source.Length))
					{
						values.Add (value.ToString ());
						break;
					}
					if (cellStart)
					{
						continue;
					}
					if (!quoted)
					{
						continue;
					}
				}
				if ((c == ' ') &&
					(cellStart))
				{
					continue;
				}
				
				// Separators and line breaks count only outside quotes, so quoted cells may
				// contain both.
				if (!quoted)
				{
					if (c == separator)
					{
						values.Add (value.ToString ());
						value.Length = 0;
						cellStart = true;
						continue;
					}
					// The row ends at CR or LF, and pos is left just past it.
					if ((c == '\r') ||
						(c == '\n'))
					{
						values.Add (value.ToString ());
						break;
					}
					// For the last character of the source, it is stored and the row is closed
					// here because the loop ends next. Text that ends right after a separator adds
					// no trailing empty cell.
					if (pos >= source.Length)
					{
						value.Append (c);
						values.Add (value.ToString ());
						break;
					}
				}

				value.Append (c);
				cellStart = false;
			}

			return values.ToArray ();
		}

		/// <summary>
		/// Yields non-empty lines split on CR or LF, so blank lines and the second half of a CRLF
		/// produce nothing: "a\r\n\r\nb" gives "a" and "b". Lines of only spaces count as
		/// non-empty.
		/// </summary>
		private static IEnumerable<string> SplitLines(string source)
		{
			int pos = 0;
			int line_start = 0;
			bool empty = true;

			while (pos < source.Length)
			{
				char c = source[pos++];

				if ((c == '\n') ||
					(c == '\r'))
				{
					if (empty)
					{
						line_start = pos;
					}
					else
					{
						yield return source.Substring (line_start, pos - line_start - 1);
						empty = true;
						line_start = pos;
					}
				}
				else
				{
					empty = false;
				}
			}

			if (!empty)
			{
				yield return source.Substring (line_start);
			}
		}

		private static string ReadText(Stream stream, Encoding encoding)
		{
			// Reads from the current position to the end in one Read call. Length needs a seekable
			// stream, and a short read throws.
			int length = (int) (stream.Length - stream.Position);
			byte[] data = new byte[length];

			if (stream.Read (data, 0, length) != length)
			{
				throw new System.InvalidOperationException ("Read did not return expected byte count");
			}

			var text = encoding.GetString (data);

			// GetString keeps a byte-order mark as U+FEFF, which would otherwise stick to the
			// first header or key.
			return ((text.Length > 0) && (text[0] == '\uFEFF')) ? text.Substring (1) : text;

		}
	}
}
