using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Quanotra.Brirelio.Engine.Case;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// Listens to the property changes of the cases it is subscribed to and calls the handler on
	/// the thread that created it (the UI thread), since cases change on worker threads too. A case
	/// is reported once as it is subscribed, so its current state is shown (and polled) at once.
	/// </summary>
	public sealed class CaseSubscriptor : IDisposable
	{
		public CaseSubscriptor(CaseChangedHandler handler)
		{
			this.handler = handler;
			this.context = SynchronizationContext.Current;
		}

		public void Subscribe(IEnumerable<AbstractCase> cases)
		{
			foreach (var useCase in cases)
			{
				if (this.cases.Add (useCase))
				{
					useCase.PropertyChanged += this.HandleCasePropertyChanged;
					this.HandleCasePropertyChanged (useCase, new PropertyChangedEventArgs (null));
				}
			}
		}

		public void Unsubscribe(IEnumerable<AbstractCase> cases)
		{
			if (cases == null)
			{
				return;
			}
			foreach (var useCase in new List<AbstractCase> (cases))
			{
				if (this.cases.Remove (useCase))
				{
					useCase.PropertyChanged -= this.HandleCasePropertyChanged;
				}
			}
		}

		public void Dispose()
		{
			this.Unsubscribe (this.cases);
		}

		private void HandleCasePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var useCase = (AbstractCase) sender;
			var args = new CaseChangedEventArgs (useCase, e.PropertyName);

			if (this.context == null || this.context == SynchronizationContext.Current)
			{
				this.handler (useCase, args);
			}
			else
			{
				this.context.Post (state => this.handler (useCase, args), null);
			}
		}

		private readonly CaseChangedHandler handler;
		private readonly SynchronizationContext context;
		private readonly HashSet<AbstractCase> cases = new HashSet<AbstractCase> ();
	}
}
