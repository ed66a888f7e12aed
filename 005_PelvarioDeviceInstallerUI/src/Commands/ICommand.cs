using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.Commands
{
    /// <summary>
    /// A command that view models expose and pages bind; its can-execute state is re-read on
    /// <see cref="UpdateCanExecute"/>.
    /// </summary>
    public interface ICommand : System.Windows.Input.ICommand
    {
        /// <summary>
        /// Raises CanExecuteChanged so bound controls read CanExecute again.
        /// </summary>
        void UpdateCanExecute();

        /// <summary>
        /// Cancels the token handed to the running execution, if any.
        /// </summary>
        void Cancel();
    }

    /// <summary>
    /// A command whose execution with a typed parameter can be awaited.
    /// </summary>
    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>
    /// Creates the commands of the view models and pages.
    /// </summary>
    public interface ICommandFactory
    {
        ICommand Create(Action execute);
        ICommand Create(Func<Task> execute);
        ICommand Create(Func<CancellationToken, Task> execute);
        ICommand Create(Func<CancellationToken, Task> execute, Func<bool> canExecute);
        ICommand Create<T>(Action<T> execute);
        IAsyncCommand<T> Create<T>(Func<T, Task> execute);
        IAsyncCommand<T> Create<T>(Func<T, CancellationToken, Task> execute);
    }
}
