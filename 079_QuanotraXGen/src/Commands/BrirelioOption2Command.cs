namespace Quanotra.XGen.Commands
{
    /// <summary>
    /// The <c>BrirelioOption2Command</c> class implements the <c>brirelio option eiv to</c>
    /// command, which makes the upload write the request to an EIV file as well.
    /// </summary>
    /// <example>
    /// brirelio option eiv to "c:\users\somewhere\declaration.eiv"
    /// </example>
    public class BrirelioOption2Command : BaseCommand
    {
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled == true)
            {
                return;
            }

            BrirelioOption2Command.EivFilePath = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
            BrirelioOption2Command.HasEivFile  = true;
        }

        protected override string GetRegexSource()
        {
            return "brirelio option eiv to (?:|file )" + BrirelioOption2Command.String + "\\s*$";
        }

        public static bool HasEivFile { get; set; }
        public static string EivFilePath { get; set; }
    }
}
