using System;
using System.IO;

namespace Quanotra.XGen.Commands
{
    /// <summary>
    /// The <c>BrirelioOption1Command</c> class implements the <c>brirelio option log to</c>
    /// command, which defines a text file that receives the upload messages as well.
    /// </summary>
    /// <example>
    /// brirelio option log to "c:\users\somewhere\upload.log"
    /// </example>
    public class BrirelioOption1Command : BaseCommand
    {
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled == true)
            {
                return;
            }

            BrirelioOption1Command.LogFilePath = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
        }

        /// <summary>
        /// Writes the message to the console and appends it to the log file, if one is defined.
        /// </summary>
        public static void WriteToLog(string format, params object[] args)
        {
            var text = args.Length == 0 ? format : string.Format(format, args);

            Console.WriteLine(text);

            if (!string.IsNullOrEmpty(BrirelioOption1Command.LogFilePath))
            {
                File.AppendAllText(BrirelioOption1Command.LogFilePath, text + Environment.NewLine);
            }
        }

        protected override string GetRegexSource()
        {
            return "brirelio option log to (?:|file )" + BrirelioOption1Command.String + "\\s*$";
        }

        public static string LogFilePath { get; set; }
    }
}
