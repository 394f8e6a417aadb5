namespace Quanotra.XGen
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using Quanotra.XGen.Commands;

	/// <summary>
	/// Runs a script line by line. A line starting with '&lt;' is XML given to the producer, a line
	/// starting with '#' or "//" is a comment, every other non-empty line is a command. Each command
	/// line gets its own command instance, so blocks can nest.
	/// </summary>
	public sealed class ScriptParser
	{
		public ScriptParser(ScriptSource source, DataProvider dataProvider)
		{
			this.DataProvider = dataProvider;
			this.XmlProducer  = new XmlProducer ();
			this.frames       = new Stack<Frame> ();
			this.commands     = new Stack<BaseCommand> ();

			this.IncludeSource (source);
		}


		public DataProvider				DataProvider
		{
			get;
			private set;
		}

		public XmlProducer				XmlProducer
		{
			get;
			private set;
		}

		public bool						IsExecutionDisabled
		{
			get
			{
				return this.disableCount > 0;
			}
		}

		/// <summary>
		/// The next line to be read, or an empty line at the end of the script.
		/// </summary>
		public ScriptSourceLine			CurrentLine
		{
			get
			{
				this.DropFinishedFrames ();

				if (this.frames.Count == 0)
				{
					return new ScriptSourceLine (null, "", 0);
				}

				var frame = this.frames.Peek ();
				return frame.Source.Lines[frame.Index];
			}
		}

		public void DisableExecution()
		{
			this.disableCount++;
		}

		public void EnableExecution()
		{
			this.disableCount--;
		}

		public void PushCommand(BaseCommand command)
		{
			this.commands.Push (command);
		}

		/// <summary>
		/// Pops the innermost block and returns what its NotifyCommandPopped gives back.
		/// </summary>
		public BaseCommand PopCommand()
		{
			if (this.commands.Count == 0)
			{
				throw new InvalidOperationException ("'end' without an open block");
			}

			return this.commands.Pop ().NotifyCommandPopped (this);
		}

		public BaseCommand PeekCommand()
		{
			return this.commands.Count == 0 ? null : this.commands.Peek ();
		}

		public void IncludeSource(ScriptSource source)
		{
			this.frames.Push (new Frame (source));
		}

		/// <summary>
		/// Returns the next line and moves past it, or null at the end of the script.
		/// </summary>
		public ScriptSourceLine ReadLine()
		{
			this.DropFinishedFrames ();

			if (this.frames.Count == 0)
			{
				return null;
			}

			var frame = this.frames.Peek ();
			return frame.Source.Lines[frame.Index++];
		}

		/// <summary>
		/// Where the next line will be read; a loop comes back to it with Seek.
		/// </summary>
		public object GetPosition()
		{
			var frame = this.frames.Peek ();
			return Tuple.Create (frame, frame.Index);
		}

		public void Seek(object position)
		{
			var mark = (Tuple<Frame, int>) position;

			while (this.frames.Count > 0 && this.frames.Peek () != mark.Item1)
			{
				this.frames.Pop ();
			}

			if (this.frames.Count == 0)
			{
				this.frames.Push (mark.Item1);
			}

			mark.Item1.Index = mark.Item2;
		}

		public void Run()
		{
			ScriptSourceLine line;

			while ((line = this.ReadLine ()) != null)
			{
				try
				{
					this.Execute (line);
				}
				catch (Exception e)
				{
					throw new ApplicationException (string.Format ("{0}({1}): {2}", line.ScriptSource.Path, line.LineNumber, e.Message), e);
				}
			}

			if (this.commands.Count > 0)
			{
				throw new ApplicationException (string.Format ("Missing 'end' for '{0}'", this.commands.Peek ().GetCommandName ()));
			}
		}

		private void Execute(ScriptSourceLine line)
		{
			var text = line.Value.Trim ();

			if ((text.Length == 0) ||
				(text.StartsWith ("#")) ||
				(text.StartsWith ("//")))
			{
				return;
			}

			if (text.StartsWith ("<"))
			{
				if (!this.IsExecutionDisabled)
				{
					this.AddXml (text);
				}

				return;
			}

			var command = ScriptParser.FindCommand (text);

			if (command == null)
			{
				throw new FormatException ("Unknown command: " + text);
			}

			if (!this.IsExecutionDisabled)
			{
				Engine.NotifyCommand (command.GetCommandName ());
			}

			command.Execute (this, line);
		}

		/// <summary>
		/// The line is cut into tags and text before the variables are expanded, so an expanded
		/// value may hold any character.
		/// </summary>
		private void AddXml(string text)
		{
			foreach (Match match in Regex.Matches (text, "<[^<>]*>|[^<>]+"))
			{
				if (match.Value.StartsWith ("<"))
				{
					this.XmlProducer.AddElement (this.DataProvider.ExpandVariables (match.Value));
				}
				else if (match.Value.Trim ().Length > 0)
				{
					this.XmlProducer.AddText (this.DataProvider.ExpandVariables (match.Value));
				}
			}
		}

		private static BaseCommand FindCommand(string text)
		{
			foreach (var type in ScriptParser.commandTypes)
			{
				var command = (BaseCommand) Activator.CreateInstance (type);

				if (command.ParseSource (text, out int length))
				{
					return command;
				}
			}

			return null;
		}

		private void DropFinishedFrames()
		{
			while (this.frames.Count > 0 && this.frames.Peek ().Index >= this.frames.Peek ().Source.Lines.Count)
			{
				this.frames.Pop ();
			}
		}

		private sealed class Frame
		{
			public Frame(ScriptSource source)
			{
				this.Source = source;
			}

			public ScriptSource Source { get; }
			public int Index { get; set; }
		}

		private static readonly Type[] commandTypes = new Type[]
		{
			typeof (IfExitBlockCommand),
			typeof (IfValidationCommand),
			typeof (IfCommand),
			typeof (ElseCommand),
			typeof (EndCommand),
			typeof (ForEachCommand),
			typeof (SetCommand),
			typeof (MapCommand),
			typeof (IncludeCommand),
			typeof (LoadDictCommand),
			typeof (LoadXmlCommand),
			typeof (XmlTagCommand),
			typeof (WriteCommand),
			typeof (ValidateXmlCommand),
			typeof (BrirelioOption1Command),
			typeof (BrirelioOption2Command),
			typeof (BrirelioOption3Command),
			typeof (BrirelioOption4Command),
			typeof (BrirelioUploadCommand),
			typeof (BrirelioTransformBarCodeCommand),
		};

		private readonly Stack<Frame>			frames;
		private readonly Stack<BaseCommand>		commands;
		private int								disableCount;
	}
}
