/*
 * A WPF command that calls LanguagesVM.UpdateClicked and ignores its parameter; it can always
 * execute.
 */
using System;
using System.Windows.Input;

namespace NotaryArchiveUI.ViewModel.Commands
{
    /// <summary>
    /// Runs LanguagesVM.UpdateClicked; the remote error text is not shown.
    /// </summary>
    public class UserLanguagesUpdateCommand : ICommand
    {
        private readonly LanguagesVM _vm;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public UserLanguagesUpdateCommand(LanguagesVM vm)
        {
            _vm = vm;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The out value is discarded, so any error text from UpdateClicked is dropped here and
            // this command reports nothing to the user.
            _vm.UpdateClicked(out _);
        }
    }
}
