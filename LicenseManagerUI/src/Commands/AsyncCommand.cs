using System;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LicenseManagerUI.Commands
{
    /// <summary>
    /// A command that runs an asynchronous action. From a view it runs fire-and-forget, and its
    /// failures go to the error handler; awaited through ExecuteAsync, they reach the caller.
    /// </summary>
    public class AsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;
        private readonly IErrorHandler errorHandler;

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, IErrorHandler errorHandler = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            this.errorHandler = errorHandler;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(T parameter) => canExecute?.Invoke(parameter) ?? true;

        public Task ExecuteAsync(T parameter) => execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter is T t ? t : default);

        public void Execute(object parameter) => ExecuteAsync((T)parameter).FireAndForgetSafeAsync(errorHandler);
    }
}
