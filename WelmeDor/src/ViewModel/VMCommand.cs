using System;
using System.Windows;
using System.Windows.Input;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// A command bound to a button: runs an action when its test allows it. Buttons ask the test
    /// again whenever WPF re-queries commands (input, focus) or RaiseCanExecuteChanged is called.
    /// </summary>
    public class VMCommand : VMCommandT
    {
        public VMCommand(Action execute, Func<bool> canExecute) : base(_ => execute(), canExecute)
        {
        }

        /// <summary>
        /// Callers run on any thread, so the re-query is posted to the UI thread.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }
    }

    /// <summary>
    /// A command whose action takes the button's CommandParameter (a button name, or the
    /// button's pressed state).
    /// </summary>
    public class VMCommandT : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<bool> canExecute;

        public VMCommandT(Action<object> execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();

        public void Execute(object parameter) => execute(parameter);
    }
}
