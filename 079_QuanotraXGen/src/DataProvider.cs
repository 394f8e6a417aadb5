/*
 * Expands {expression} placeholders in template text by evaluating each expression against one
 * shared root collection of variables. ExpandVariables copies the literal text, finds the matching
 * brace with IndexOfClosingBrace, and expands the inner text first so that nested placeholders
 * build the expression. It then hands the expression to EvalExpression. EvalExpression tries, in
 * order, a quoted string, a number, a function call routed through EvalFunction to
 * FunctionManager.Functions, and finally a dotted path walked through DataItem children. Items
 * must be filled before expanding.
 */
namespace Quanotra.XGen
{
	using System;
	using System.Collections.Generic;
	using System.Text;
    using System.Linq;
	
	public sealed class DataProvider
	{
		public DataProvider()
		{
			this.items = new DataItemCollection ();
		}


		public DataItemCollection		Items
		{
			get
			{
				return this.items;
			}
		}


		public string					ExpandVariables(string source)
		{
			return this.ExpandVariables (source, processEscapes: true);
		}

		public string					ExpandVariables(string source, bool processEscapes)
		{
			Func<string,string> eval;

            // Applied to every literal segment, including the inner text of a placeholder, because
            // that text is expanded recursively before it is evaluated.
            eval = x => { return processEscapes ?  EvalEscapes(x) : x; };

			var result = new StringBuilder ();
			
			int pos = 0;

			while (true)
			{
				int open = source.IndexOf ('{', pos);

				// IndexOf returns -1 when no brace remains, so the rest is copied and the loop
				// ends; "a{x}b" copies "a", evaluates x, then copies "b" here. A brace preceded by
				// a backslash is copied with its backslash through eval, which drops the backslash
				// when escapes are on.
				if (open < pos)
				{
					result.Append (eval (source.Substring (pos)));
					break;
				}
				else if ((open > pos) &&
						 (source[open-1] == '\\'))
				{
					//	Cette accolade est provisoirement protégée
					
					result.Append (eval (source.Substring (pos, open-pos+1)));
					
					// pos is left on the protected '{', which was copied above with its backslash,
					// and the shared pos++ below moves past it.
					pos = open;
				}
				else
				{
					int close;
					
					// Literal text before the brace is copied first, so the output keeps the
					// source order.
					result.Append (eval (source.Substring (pos, open-pos)));
					
					close = DataProvider.IndexOfClosingBrace (source, open);
					
					if (close < 0)
					{
						throw new ArgumentException ("Unmatched brace in variable expansion");
					}

					// Inner text is expanded first, so nested placeholders build the expression:
					// with k holding b, "{a.{k}}" evaluates the path a.b.
					string expression = this.ExpandVariables (source.Substring (open+1, close - open-1), processEscapes);

					// Append(object) stores the DataItem's text through its ToString.
					result.Append (this.EvalExpression (expression));

					// pos lands on the closing brace, and the shared pos++ below steps past it.
					pos = close;
				}

				pos++;
			}

			return result.ToString ();
		}
		
		public DataItem					EvalExpression(string expression)
		{
			return this.EvalExpression (expression, processEscapes: true);
		}

		public DataItem					EvalExpression(string expression, bool processEscapes)
		{
			expression = expression.Trim ();
			
			// Blank or whitespace-only expressions give empty text instead of an error.
			if (expression.Length == 0)
			{
				return new DataItem ("");
			}
			
			// The checks run in a fixed order, so a quoted literal such as "f(x)" in quotes stays
			// text and is never called as a function. Doubled quotes inside become one quote, and
			// the contents are expanded again.
			if ((expression.StartsWith ("\"")) &&
				(expression.EndsWith ("\"")))
			{
				return new DataItem (this.ExpandVariables (expression.Substring (1, expression.Length-2).Replace ("\"\"", "\""), processEscapes));
			}

			decimal number;

			// Invariant culture with NumberStyles.Number accepts a sign, a decimal point and
			// thousands commas, and the value comes back normalized: "1,000.50" becomes "1000.50".
			if (decimal.TryParse (expression, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number))
			{
				return new DataItem (number.ToString (System.Globalization.CultureInfo.InvariantCulture));
			}

			if ((expression.Contains ("(")) &&
				(expression.Contains (")")))
			{
				// Uses the first '(' and the last ')', so "f(a, g(b))" calls f with the text "a,
				// g(b)"; anything after the last ')' is dropped.
				int func_open = expression.IndexOf ('(');
				int func_close = expression.LastIndexOf (')');

				string func_name = expression.Substring (0, func_open).TrimEnd ();
				string func_param = expression.Substring (func_open + 1, func_close - func_open - 1);

				return new DataItem (this.EvalFunction (func_name, func_param, processEscapes));
			}

			// Each segment goes through DataItem's indexer, so a segment may be a key, a numeric
			// position or $name$.
			var path = expression.Split ('.');
			var variable = new DataItem (this.items);

			for (int i = 0; i < path.Length; i++)
			{
				var item = variable[path[i]];

				// A missing segment before the last one throws; a missing last segment leaves
				// null, which becomes empty text below.
				if ((item == null) &&
					(i + 1 < path.Length))
				{
					throw new ArgumentException (string.Format ("The expression '{0}' cannot be resolved for {1}", expression, path[i]));
				}

				variable = item;
			}

			return variable ?? new DataItem ("");
		}
		
		
		/// <summary>
		/// Walks every segment except the last and returns the parent item with the leaf name:
		/// "a.b.c" yields the item for a.b and the leaf "c", ready for SetChild. A single segment
		/// returns the root collection.
		/// </summary>
		public DataItem					GetVariableReference(string variable, out string leafVariable)
		{
			var path = variable.Split ('.');
			var variable_ref = new DataItem (this.items);

			leafVariable = path.Last ();

			for (int i = 0; i < path.Length - 1; i++)
			{
				var item = variable_ref[path[i]];

				// Inside this loop every missing segment throws, because the leaf itself is never
				// looked up.
				if ((item == null) &&
					(i + 1 < path.Length))
				{
					throw new ArgumentException (string.Format ("The expression '{0}' cannot be resolved for {1}", variable, path[i]));
				}

				variable_ref = item;
			}

			return variable_ref;
		}

		public object					EvalFunction(string functionName, string functionParams, bool processEscapes)
		{
			// Splits the argument text on commas outside parentheses and quotes, keeping the
			// quotes and parentheses in each argument: a, g(b, c), "x,y" gives three arguments.
			var prms = new List<string> ();
			var param = new StringBuilder ();
			int nesting = 0;
			bool escape = false;
			bool quoted = false;

			foreach (var c in functionParams)
			{
				// An escaped character is copied as is and skips the switch, so an escaped comma
				// or quote neither splits the arguments nor toggles quoting.
				if (escape)
				{
					escape = false;
					param.Append (c);
					continue;
				}

				switch (c)
				{
					case ',':
						if ((nesting == 0) &&
							(!quoted))
						{
							prms.Add (param.ToString ().Trim ());
							param = new StringBuilder ();
							continue;
						}
						break;
					case '(':
						nesting++;
						break;
					case ')':
						nesting--;
						break;
					case '\\':
						// With escapes on, the check below drops the backslash itself; with
						// escapes off, the backslash is kept and the next character is handled
						// normally.
						escape = processEscapes;
						break;
					case '"':
						quoted = !quoted;
						break;
				}

				if (!escape)
				{
					param.Append (c);
				}
			}

			// An empty last argument is not added, so an empty parameter text gives no arguments
			// and "a," gives one.
			if (param.Length > 0)
			{
				prms.Add (param.ToString ().Trim ());
			}

			foreach (var function in FunctionManager.Functions)
			{
				// A function's Name may list aliases separated by '|'. The first match in
				// FunctionManager.Functions order wins, and the alias actually used is passed on.
				foreach (var name in function.Name.Split ('|'))
				{
                    if (name == functionName)
                    {
                        return function.Evaluate(this, functionName, prms.ToArray());
                    }
				}
			}

			throw new ArgumentException (string.Format ("Invalid function '{0}' or arguments: {1}", functionName, functionParams));
		}
		

		
		
		/// <summary>
		/// Called with the index of the opening brace, which raises nesting to one. It returns the
		/// index where nesting falls back to zero, or -1 if that never happens. A backslash makes
		/// the next character ignored: "{a{b}c}" gives 6, and in "{a\}}" the escaped brace is
		/// skipped, giving 4.
		/// </summary>
		private static int IndexOfClosingBrace(string source, int startingIndex)
		{
			int length = source.Length;
			int pos = startingIndex;
			int nesting = 0;
			bool escape = false;
			
			while (pos < length)
			{
				if (escape)
				{
					escape = false;
				}
				else
				{
					switch (source[pos])
					{
						case '\\':
							escape = true;
							break;
						
						case '{':
							nesting++;
							break;
						
						case '}':
							nesting--;
							if (nesting == 0)
							{
								return pos;
							}
							break;
					}
				}

				pos++;
			}
			
			return -1;
		}

		private static string			EvalEscapes(string source)
		{
			// Resolves the first backslash, then recurses on the text after the escaped character.
			// \n and \t become newline and tab, and any other character stands for itself, so a
			// doubled backslash followed by n yields a literal backslash and n. A trailing lone
			// backslash is kept.
			int pos = source.IndexOf ('\\');

			if (pos < 0)
			{
				return source;
			}

			if (pos == source.Length-1)
			{
				return source;
			}

			string escape_char = source.Substring (pos+1, 1);
			
			if (escape_char == "n")
			{
				escape_char = "\n";
			}
			if (escape_char == "t")
			{
				escape_char = "\t";
			}
			
			return source.Substring (0, pos) + escape_char + DataProvider.EvalEscapes (source.Substring (pos+2));
		}


		/// <summary>
		/// Root of every variable path; EvalExpression and GetVariableReference both start from it.
		/// </summary>
		private readonly DataItemCollection items;
	}
}
