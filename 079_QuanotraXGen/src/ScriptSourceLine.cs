/*
 * Holds one script line's text, its 1-based number and its source; the parser's end-of-script line
 * has a null source and number 0.
 */
namespace Quanotra.XGen
{
	public sealed class ScriptSourceLine
	{
		public ScriptSourceLine(ScriptSource scriptSource, string value, int lineNumber)
		{
			this.ScriptSource = scriptSource;
			this.Value        = value;
			this.LineNumber   = lineNumber;
		}


		public ScriptSource				ScriptSource
		{
			get;
			private set;
		}

		public string					Value
		{
			get;
			private set;
		}

		public int						LineNumber
		{
			get;
			private set;
		}
	}
}
