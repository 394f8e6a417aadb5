/*
 * Loads a whole script file with the given encoding and splits it into lines numbered from 1,
 * treating CRLF, a lone CR and LF alike as line breaks.
 */
namespace Quanotra.XGen
{
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// The lines of one script file.
	/// </summary>
	public sealed class ScriptSource
	{
		private ScriptSource(string path, string text)
		{
			this.Path = path;
			this.Lines = new List<ScriptSourceLine> ();

			var lines = text.Replace ("\r\n", "\n").Replace ('\r', '\n').Split ('\n');

			for (int i = 0; i < lines.Length; i++)
			{
				this.Lines.Add (new ScriptSourceLine (this, lines[i], i + 1));
			}
		}


		public string					Path
		{
			get;
			private set;
		}

		public IList<ScriptSourceLine>	Lines
		{
			get;
			private set;
		}

		public static ScriptSource Load(string path, Encoding encoding)
		{
			return new ScriptSource (path, File.ReadAllText (path, encoding));
		}
	}
}
