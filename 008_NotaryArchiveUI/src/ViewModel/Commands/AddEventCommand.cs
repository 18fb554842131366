/*
 * A WPF command that passes a page number to AddEventVM.NextClicked; it is always enabled, and its
 * CanExecuteChanged follows CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace NotaryArchiveUI.ViewModel.Commands
{
    /// <summary>
    /// Runs AddEventVM.NextClicked with the page number given as the command parameter.
    /// </summary>
    public class AddEventCommand : ICommand
    {
        private readonly AddEventVM _vm;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public AddEventCommand(AddEventVM vm)
        {
            _vm = vm;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Convert.ToInt32 turns null into 0 and a numeric string such as "2" into 2; a
            // non-numeric string throws FormatException.
            _vm.NextClicked(Convert.ToInt32(parameter));
        }
    }
}
