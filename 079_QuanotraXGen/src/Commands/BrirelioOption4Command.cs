namespace Quanotra.XGen.Commands
{
    /// <summary>
    /// The <c>BrirelioOption4Command</c> class implements the <c>brirelio option report to</c>
    /// command, which defines where the HTML report of an upload is saved.
    /// </summary>
    /// <example>
    /// brirelio option report to "c:\users\somewhere\report.htm"
    /// </example>
    public class BrirelioOption4Command : BaseCommand
    {
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled == true)
            {
                return;
            }

            BrirelioOption4Command.ReportFilePath = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
            BrirelioOption4Command.HasReportFile  = true;
        }

        protected override string GetRegexSource()
        {
            return "brirelio option report to (?:|file )" + BrirelioOption4Command.String + "\\s*$";
        }

        public static bool HasReportFile { get; set; }
        public static string ReportFilePath { get; set; }
    }
}
