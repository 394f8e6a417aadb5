/*
 * Base form that keeps a CaseSubscriptor subscribed to every case of its manager. It adds cases as
 * the manager reports them, drops removed ones, and sends each change to the overridable
 * OnCaseChanged.
 */
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;

namespace Quanotra.Brirelio.Gui.Forms
{
	/// <summary>
	/// A form that follows the changes of every case of its manager, new cases included.
	/// </summary>
	public class CaseForm : Form
	{
		protected CaseForm()
		{
		}

		protected CaseForm(BrirelioCaseManager manager)
		{
			this.CaseManager = manager;
			this.subscriptor = new CaseSubscriptor (this.OnCaseChanged);
			// Subscribing reports each existing case at once, so an override of OnCaseChanged runs
			// during this constructor, before a derived constructor's body.
			this.subscriptor.Subscribe (manager.GetCases ());
			manager.NewCase += this.HandleNewCase;
			manager.CaseRemoved += this.HandleCaseRemoved;
		}

		public BrirelioCaseManager CaseManager
		{
			get;
		}

		protected virtual void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			// The null check covers forms made with the parameterless constructor, which never
			// subscribe. Manager events are unhooked before the subscriptor is disposed, so no new
			// case is subscribed afterwards.
			if (disposing && this.subscriptor != null)
			{
				this.CaseManager.NewCase -= this.HandleNewCase;
				this.CaseManager.CaseRemoved -= this.HandleCaseRemoved;
				this.subscriptor.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void HandleNewCase(BrirelioCaseManager sender, AbstractCase useCase)
		{
			this.subscriptor.Subscribe (new[] { useCase });
		}

		private void HandleCaseRemoved(BrirelioCaseManager sender, AbstractCase useCase)
		{
			this.subscriptor.Unsubscribe (new[] { useCase });
		}

		private readonly CaseSubscriptor subscriptor;
	}
}
