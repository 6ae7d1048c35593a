using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// A command that runs a delegate, enabled while its optional test holds.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    /// <summary>
    /// A command that runs the commands registered in it, each under a key.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly Dictionary<object, ICommand> _commands = new Dictionary<object, ICommand>();

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Adds a command; one registered before under the same key is replaced.
        /// </summary>
        public void RegisterCommand(object key, ICommand command)
        {
            _commands[key] = command;
        }

        /// <summary>
        /// Leaves this command alone registered.
        /// </summary>
        public void RegisterOnlyCommand(object key, ICommand command)
        {
            _commands.Clear();
            RegisterCommand(key, command);
        }

        /// <summary>
        /// Holds when there are commands and each of them can execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _commands.Count > 0 && _commands.Values.All(command => command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (var command in _commands.Values.ToList())
            {
                command.Execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
