/*
 * A WPF command that calls UserSettingsVM.UpdateNotaryDetails and ignores its parameter; it can
 * always execute.
 */
using System;
using System.Windows.Input;

namespace NotaryArchiveUI.ViewModel.Commands
{
    /// <summary>
    /// Runs UserSettingsVM.UpdateNotaryDetails.
    /// </summary>
    public class NotaryDetailsUpdateCommand : ICommand
    {
        private readonly UserSettingsVM _vm;

        /// <summary>
        /// Handlers go straight to CommandManager.RequerySuggested, so bound controls re-check
        /// CanExecute whenever WPF suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public NotaryDetailsUpdateCommand(UserSettingsVM vm)
        {
            _vm = vm;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _vm.UpdateNotaryDetails();
        }
    }
}
