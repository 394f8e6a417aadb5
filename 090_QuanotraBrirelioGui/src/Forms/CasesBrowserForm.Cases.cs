/*
 * Chooses the command bar and the details control for a case by its type, and lists every control
 * nested in the form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.UserControls;

namespace Quanotra.Brirelio.Gui.Forms
{
	public partial class CasesBrowserForm
	{
		/// <summary>
		/// The release, download and integration commands of a two-way case; the other cases
		/// have their commands in their details.
		/// </summary>
		private Control GetCommandBar(AbstractCase useCase)
		{
			var twoWayCase = useCase as AbstractTwoWayCase;

			// A case that is not two-way gets an empty panel of zero size, so callers always
			// receive a control.
			return twoWayCase == null ? new Panel { Size = System.Drawing.Size.Empty } : (Control) new TwoWayPivCaseCommandBar (this.CaseManager, twoWayCase);
		}

		private Control GetCaseDetailsControl(AbstractCase useCase)
		{
			// EivDeclarationCase is tested first. A case that matches neither test is cast to
			// AbstractOneWayCase, and that cast throws InvalidCastException for any other type.
			if (useCase is EivDeclarationCase)
			{
				return new EivDeclarationCaseControl ((EivDeclarationCase) useCase);
			}
			if (useCase is AbstractTwoWayCase)
			{
				return new TwoWayPivCaseControl ((AbstractTwoWayCase) useCase);
			}
			return new UploadDataUserControl ((AbstractOneWayCase) useCase);
		}

		private IEnumerable<Control> Descendants()
		{
			return CasesBrowserForm.Descendants (this);
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			// Depth-first: each child comes right before its own descendants, and the sequence is
			// built lazily.
			return control.Controls.Cast<Control> ().SelectMany (child => new[] { child }.Concat (CasesBrowserForm.Descendants (child)));
		}
	}
}
