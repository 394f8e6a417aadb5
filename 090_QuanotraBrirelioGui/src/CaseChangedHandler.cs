using System;
using Quanotra.Brirelio.Engine.Case;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// Delegate definition for the event handler used when a case changes.
	/// </summary>
	/// <param name="useCase">The case on which the event triggered.</param>
	/// <param name="args">Additional information about the event.</param>
	public delegate void CaseChangedHandler(AbstractCase useCase, CaseChangedEventArgs args);
}
