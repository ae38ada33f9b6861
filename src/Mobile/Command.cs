/*
 * Adapts a delegate to ICommand: Execute forwards its parameter to the delegate, and CanExecute
 * always returns true.
 */
namespace Mobile
{
	using System;
	using System.Windows.Input;

	public class Command : ICommand {
		private Action<object> _action;

 		public event EventHandler CanExecuteChanged;

		public Command(Action<object> action) {
			_action = action;
		}

		public bool CanExecute(object parameter) {
			return true;
		}

		public void Execute(object parameter) {
			_action(parameter);
		}
	}
}
