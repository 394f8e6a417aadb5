/*
 * Runs an interoperability check against each engine version of the case manager and shows the
 * results in read-only boxes. The Test button is enabled only while the second operand parses as a
 * decimal and passes the engine's range check. Clicking it creates an engine per version and runs
 * a ping followed by the interoperability check. Failures are logged through the manager, and the
 * boxes and error icons are refreshed for each version.
 */
using System;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Forms
{
	public partial class InteroperabilityCheckForm : Form
	{
		public InteroperabilityCheckForm(Engine.Case.BrirelioCaseManager manager)
		{
			// Stored before InitializeComponent so the manager is set before any control events
			// can fire.
			this.manager = manager;
			this.InitializeComponent();
			
			this.textBoxText.Text = "ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ";
			this.textBoxOperand1.Text = Engine.Check.InteroperabilityCheck.Operand1Value.ToString();
			// Assigning this text raises TextChanged, so UpdateButtonTest already runs once here
			// before the explicit call below.
			this.textBoxOperand2.Text = Engine.Check.InteroperabilityCheck.Operand2DefaultValue.ToString();
			
			this.UpdateButtonTest();
		}
		
		private void HandleTextChangedOnTextBoxOperand2(object sender, System.EventArgs e)
		{
			this.UpdateButtonTest();
		}

		private void HandleClickOnButtonTest(object sender, System.EventArgs e)
		{
			// Stops at the first version that fails, so afterwards the boxes show either that
			// failing version or the last version.
			foreach (var version in this.manager.Versions)
			{
				if (!this.ExecuteInteroperabilityCheck(version))
				{
					break;
				}
			}
		}

		private bool ExecuteInteroperabilityCheck(BrirelioVersion version)
		{
			var brirelioEngine = this.manager.EngineFactory.CreateEngine(version);
			
			var ping                   = Engine.Check.PingCheck.Create(brirelioEngine);
			// The operand is parsed here, on the UI thread, before the work is handed to the wait
			// form.
			var interoperabilityCheck = new Engine.Check.InteroperabilityCheck(brirelioEngine, this.GetOperand2());
			
			WaitForm.ExecuteAsynchronously(this, WaitFormOperation.Uploading, () =>
			{
				ping.Execute();
				
				// A ping error is only logged; the interoperability check still runs afterwards.
				if (ping.ErrorOccured)
				{
					ErrorManager.LogFailedCheck(this.manager, ping);
				}

				interoperabilityCheck.Execute();
				
				if (interoperabilityCheck.ErrorOccured)
				{
					ErrorManager.LogFailedCheck(this.manager, interoperabilityCheck);
				}
			});

			this.UpdateTextBoxes(ping, interoperabilityCheck);
			this.UpdateErrorProviders(ping, interoperabilityCheck);

			// A version passes only if neither check reported an error and both report success.
			bool success =
				!ping.ErrorOccured           && 
				!interoperabilityCheck.ErrorOccured &&
				 ping.IsSuccess              &&
				 interoperabilityCheck.IsSuccess;
			
			return success;
		}
		
		private void UpdateTextBoxes(Engine.Check.PingCheck ping, Engine.Check.InteroperabilityCheck interoperability)
		{
			// If either check reported an error, the detail boxes are cleared rather than left
			// showing values from an earlier version.
			if (ping.ErrorOccured || interoperability.ErrorOccured)
			{
				this.textBoxResultTextIsValid.Text           = string.Empty;
				this.textBoxResultOperand1IsValid.Text       = string.Empty;
				this.textBoxResultText.Text        = string.Empty;
				this.textBoxResultAddition.Text    = string.Empty;
				this.textBoxResultSubstraction.Text = string.Empty;
				this.textBoxResultTime.Text        = string.Empty;
			}
			else
			{
				this.textBoxResultTextIsValid.Text           = TextGenerator.GetSuccessOrErrorText(interoperability.IsTextCorrect);
				this.textBoxResultOperand1IsValid.Text       = TextGenerator.GetSuccessOrErrorText(interoperability.IsOperand1Correct);
				this.textBoxResultText.Text        = interoperability.ResultText;
				this.textBoxResultAddition.Text    = interoperability.ResultAddition.ToString();
				this.textBoxResultSubstraction.Text = interoperability.ResultSubstraction.ToString();
				this.textBoxResultTime.Text        = interoperability.ResultTime.ToString();
			}

			// The summary box is set in both branches.
			this.textBoxResult.Text                = TextGenerator.GetResultMessage(ping, interoperability);
		}
		
		private void UpdateErrorProviders(Engine.Check.PingCheck ping, Engine.Check.InteroperabilityCheck interoperability)
		{
			this.errorTextIsValid.Update(this.textBoxResultTextIsValid,           !interoperability.IsTextCorrect,            Resources.Texts.Error);
			this.errorOperand1IsValid.Update(this.textBoxResultOperand1IsValid,       !interoperability.IsOperand1Correct,        Resources.Texts.Error);
			this.errorResultText.Update(this.textBoxResultText,        !interoperability.IsResultTextCorrect,         Resources.Texts.Error);
			this.errorResultAddition.Update(this.textBoxResultAddition,    !interoperability.IsResultAdditionCorrect,    Resources.Texts.Error);
			this.errorResultSubstraction.Update(this.textBoxResultSubstraction, !interoperability.IsResultSubstractionCorrect, Resources.Texts.Error);
			// The time box takes its error text from the check itself rather than the generic
			// error text.
			this.errorResultTime.Update(this.textBoxResultTime,        !interoperability.IsResultTimeCorrect,         TextGenerator.GetRequestExpiredErrorMessage(interoperability));
		}
		
		private void UpdateButtonTest()
		{
			decimal operand2;
			
			bool isDecimal = decimal.TryParse(this.textBoxOperand2.Text, out operand2);
			// For example, "abc" fails TryParse and disables the button, and so does a number that
			// IsValidSecondOperand rejects.
			bool isValid = isDecimal && Engine.Check.InteroperabilityCheck.IsValidSecondOperand(operand2);
			
			this.buttonTest.Enabled = isValid;
		}
		
		private decimal GetOperand2()
		{
			// Parse can throw on invalid text, so this relies on the button being enabled only
			// after TryParse accepted the same text.
			return decimal.Parse(this.textBoxOperand2.Text);
		}
		
		
		/// <summary>
		/// Supplies the versions, the engine factory and the target for failure logging.
		/// </summary>
		private readonly Engine.Case.BrirelioCaseManager manager;
	}
}
