// Stand-in for Xamarin.CommunityToolkit.ObjectModel.AsyncCommand and AsyncCommand<T> (package not served here).
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class BaseAsyncCommand : ICommand
    {
        private readonly Func<object, bool> canExecute;
        private readonly bool allowsMultipleExecutions;
        private int executionCount;

        protected BaseAsyncCommand(Func<object, bool> canExecute, bool allowsMultipleExecutions)
        {
            this.canExecute = canExecute;
            this.allowsMultipleExecutions = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return (allowsMultipleExecutions || executionCount == 0) && (canExecute?.Invoke(parameter) ?? true);
        }

        public async void Execute(object parameter)
        {
            executionCount++;
            ChangeCanExecute();
            try
            {
                await ExecuteAsync(parameter);
            }
            finally
            {
                executionCount--;
                ChangeCanExecute();
            }
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected abstract Task ExecuteAsync(object parameter);
    }

    public class AsyncCommand : BaseAsyncCommand
    {
        private readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(canExecute, allowsMultipleExecutions)
        {
            this.execute = execute;
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, bool allowsMultipleExecutions = true)
            : this(execute, _ => canExecute(), allowsMultipleExecutions)
        {
        }

        protected override Task ExecuteAsync(object parameter)
        {
            return execute();
        }
    }

    public class AsyncCommand<T> : BaseAsyncCommand
    {
        private readonly Func<T, Task> execute;

        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(canExecute, allowsMultipleExecutions)
        {
            this.execute = execute;
        }

        protected override Task ExecuteAsync(object parameter)
        {
            // A parameter that isn't a T runs execute with default(T) here; the toolkit's command
            // throws InvalidCommandParameterException instead.
            return execute(parameter is T value ? value : default);
        }
    }
}
