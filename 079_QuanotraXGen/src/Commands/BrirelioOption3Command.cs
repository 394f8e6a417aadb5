using System;
using System.IO;
using Quanotra.XGen;

namespace Quanotra.XGen.Commands
{
    /// <summary>
    /// The <c>BrirelioOption3Command</c> class implements the <c>brirelio option data log to</c>
    /// command, which defines where to save the intermediary data.
    /// </summary>
    /// <example>
    /// brirelio option data log to "c:\users\somewhere"
    /// </example>
    public class BrirelioOption3Command : BaseCommand
    {
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled == true)
            {
                return;
            }

            var xsrc = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;

            BrirelioOption3Command.DefineSourcePath(xsrc);
        }
        /// <summary>
        /// The log folder is set even when the script is not executing, and is created at once if
        /// missing.
        /// </summary>
        public static void DefineSourcePath(string sourcePath)
        {
            var xpath = GetBrirelioLogPath(sourcePath);

            BrirelioOption3Command.SourcePath            = sourcePath;
            BrirelioOption3Command.HasBrirelioLogPath    = true;
            BrirelioOption3Command.BrirelioLogPath       = xpath;

            if (System.IO.Directory.Exists(xpath) == false)
            {
                System.IO.Directory.CreateDirectory(xpath);
            }
        }

        /// <summary>
        /// Example: "c:\data\demo.xml" gives "c:\data\demo (brirelio log)".
        /// </summary>
        public static string GetBrirelioLogPath(string sourcePath)
        {
            // A root path or one with no folder part gives a null directory, and Path.Combine then
            // throws.
            var xdir  = Path.GetDirectoryName (sourcePath);
            var xname = Path.GetFileNameWithoutExtension (sourcePath);
            var xfull = xname + " (brirelio log)";

            return Path.Combine (xdir, xfull);
        }

        protected override string GetRegexSource()
        {
            // The empty first alternative makes "folder", "directory" or "path" optional words.
            return "brirelio option data log to (?:|folder |directory |path )" + BrirelioOption3Command.String + "\\s*$";
        }

        public static string SourcePath { get; private set; }
        public static bool HasBrirelioLogPath { get; set; }
        public static string BrirelioLogPath  { get; set; }
    }
}
