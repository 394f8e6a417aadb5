/*
 * Variant of the if block whose test reads the "$validation-result$" item instead of comparing
 * operands: "failed" expects "error", "succeeded" expects "ok", and "not " reverses the result.
 */
namespace Quanotra.XGen.Commands
{
	public class IfValidationCommand : IfCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (parser.IsExecutionDisabled)
			{
				parser.DisableExecution ();
			}
			else
			{
				string    notToken1 = this.Arguments[1];
				string    result    = this.Arguments[2];

				bool      not       = notToken1 != "";
				bool      cond      = false;
				
				switch (result)
				{
					case "failed":
						cond = parser.DataProvider.Items["$validation-result$"].TextValue == "error";
						break;
					case "succeeded":
						cond = parser.DataProvider.Items["$validation-result$"].TextValue == "ok";
						break;
				}

				if (not ^ cond)
				{
					this.condition = true;
				}
				else
				{
					parser.DisableExecution ();
				}
			}

			parser.PushCommand (this);
		}

		protected override string GetRegexSource()
		{
			// The optional "xml " word is a non-capturing group, so the keyword stays at
			// Arguments[2].
			return "if (not |)" + "(?:xml |)validation (failed|succeeded)" + @"\s*$";
		}
	}
}
