using System;

namespace Quanotra.Input
{
	/// <summary>
	/// Defines the methods that relay commands should implement.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Occurs when changes occur that affect whether or not the command
		/// should execute.
		/// </summary>
		event EventHandler CanExecuteChanged;

		/// <summary>
		/// Defines the method that determines whether the command can execute
		/// in its current state.
		/// </summary>
		/// <param name="parameter">The data used by the command.</param>
		/// <returns>True if this command can be executed. False otherwise.</returns>
		bool CanExecute(object parameter);

		/// <summary>
		/// Defines the method to be called when the command is invoked.
		/// </summary>
		/// <param name="parameter">The data used by the command.</param>
		void Execute(object parameter);
	}
}
