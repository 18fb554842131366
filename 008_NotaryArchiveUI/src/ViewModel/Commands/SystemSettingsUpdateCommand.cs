/*
 * A WPF command that calls SystemSettingsVM.UpdateSystemSettings and ignores its parameter; it can
 * always execute.
 */
using System;
using System.Windows.Input;

namespace NotaryArchiveUI.ViewModel.Commands
{
    /// <summary>
    /// Runs SystemSettingsVM.UpdateSystemSettings.
    /// </summary>
    public class SystemSettingsUpdateCommand : ICommand
    {
        private readonly SystemSettingsVM _vm;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public SystemSettingsUpdateCommand(SystemSettingsVM vm)
        {
            _vm = vm;
        }

        /// <summary>
        /// Always true, so controls bound to this command are never disabled by it.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _vm.UpdateSystemSettings();
        }
    }
}
