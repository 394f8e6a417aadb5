/*
 * Base for script commands that recognise a line with a regular expression built from
 * GetRegexSource. The captured groups are kept as Arguments for Execute, and the command name
 * comes from the pattern's leading text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Quanotra.XGen.Commands
{
	/// <summary>
	/// The base class for all commands.
	/// </summary>
	public abstract class BaseCommand
	{
		protected BaseCommand()
		{
			// Every space in the pattern becomes \s+, and the ^ anchors matching to the start of
			// the source. GetRegexSource is virtual and is called here, before a subclass
			// constructor body runs.
			string regexSource = "^" + this.GetRegexSource ().Replace (" ", "\\s+");
			
			this.regex = new Regex (regexSource);
			this.arguments = new List<string> ();
		}


		public IList<string> Arguments
		{
			get
			{
				return this.arguments;
			}
		}

		public bool ParseSource(string source, out int length)
		{
			Match    match   = this.regex.Match (source);
			
			if (match.Success)
			{
				this.arguments.Clear ();

				// Arguments[0] is the whole match and the rest follow capture order; a group that
				// matched nothing, such as an empty "(not |)", yields an empty string.
				foreach (Group group in match.Groups)
				{
					this.arguments.Add (group.Value);
				}

				length = this.arguments[0].Length;
				
				return true;
			}

			length = 0;

			return false;
		}

		public abstract void Execute(ScriptParser parser, ScriptSourceLine line);

		protected abstract string GetRegexSource();

		/// <summary>
		/// This gets called after the command has been pop'ed.
		/// </summary>
		/// <returns>The command used by the parser. Can be <c>this</c> or any other one.</returns>
		public virtual BaseCommand NotifyCommandPopped(ScriptParser parser)
		{
			return this;
		}


		/// <summary>
		/// Takes the pattern text before the first '(', '$' or '['; for the if pattern that is "if
		/// ", trimmed to "if".
		/// </summary>
		public string GetCommandName()
		{
			string name = this.GetRegexSource ();
			int index = name.IndexOfAny (new char[] { '(', '$', '[' });

			if (index > 0)
			{
				name = name.Substring (0, index);
			}

			return name.Trim ();
		}

		/// <summary>
		/// A double-quoted string in which a doubled quote stands for one quote; the quotes stay in
		/// the captured value.
		/// </summary>
		public static readonly string String = "(\\\"(?:[^\\\"]|\\\"\\\")*\\\")";

		public static readonly string Token = "([^\\s]+)";
		public static readonly string TokenOrString = "([^\\s]+|\\\"(?:[^\\\"]|\\\"\\\")*\\\")";
		
		private readonly Regex regex;
		private readonly List<string> arguments;
	}
}
