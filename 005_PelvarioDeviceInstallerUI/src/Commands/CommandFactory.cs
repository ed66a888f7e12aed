/*
 * Wraps every kind of delegate into a Command<T> whose delegate takes a parameter and a
 * cancellation token and returns a Task; Execute awaits that task, ignores cancellation and logs
 * other exceptions, while ExecuteAsync hands the task to its caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.Commands
{
    /// <summary>
    /// Every command is one <see cref="Command{T}"/>; the overloads only adapt the delegate.
    /// </summary>
    public class CommandFactory : ICommandFactory
    {
        /// <summary>
        /// The parameter and token are ignored; an exception from execute leaves ExecuteAsync
        /// directly rather than through the returned task.
        /// </summary>
        public ICommand Create(Action execute) => new Command<object>((_, __) => { execute(); return Task.CompletedTask; });

        public ICommand Create(Func<Task> execute) => new Command<object>((_, __) => execute());

        public ICommand Create(Func<CancellationToken, Task> execute) => new Command<object>((_, ct) => execute(ct));

        public ICommand Create(Func<CancellationToken, Task> execute, Func<bool> canExecute) => new Command<object>((_, ct) => execute(ct), canExecute);

        public ICommand Create<T>(Action<T> execute) => new Command<T>((p, __) => { execute(p); return Task.CompletedTask; });

        public IAsyncCommand<T> Create<T>(Func<T, Task> execute) => new Command<T>((p, __) => execute(p));

        public IAsyncCommand<T> Create<T>(Func<T, CancellationToken, Task> execute) => new Command<T>(execute);
    }

    /// <summary>
    /// An async command. Each execution gets a fresh cancellation token, which <see cref="Cancel"/>
    /// cancels. Execute(object) is fire-and-forget, so its failures are logged rather than thrown.
    /// </summary>
    public class Command<T> : IAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;
        /// <summary>
        /// Holds only the latest execution's source, so when executions overlap, Cancel reaches
        /// only the newest one.
        /// </summary>
        private CancellationTokenSource _cts;

        public Command(Func<T, CancellationToken, Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With no canExecute delegate the command is always enabled; the parameter plays no part.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public async void Execute(object parameter)
        {
            try
            {
                // A parameter that is not a T, null included, runs with default(T), so a
                // Command<int> given "5" runs with 0.
                await ExecuteAsync(parameter is T typed ? typed : default);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Error(e, "Command failed");
            }
        }

        public Task ExecuteAsync(T parameter)
        {
            var cts = new CancellationTokenSource();
            _cts = cts;
            return _execute(parameter, cts.Token);
        }

        /// <summary>
        /// Before the first execution there is no source and nothing happens.
        /// </summary>
        public void Cancel() => _cts?.Cancel();

        public void UpdateCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
