// Stand-in for the maker's shell toolkit (JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel): a command
// over execute / can-execute delegates. Called members only.
using System;
using System.Windows.Input;

namespace JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel
{
    /// <summary>Command that calls an action, enabled while its predicate holds.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>Creates the command over <paramref name="execute"/> and <paramref name="canExecute"/> (null: always enabled).</summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Raised when the enabled state may have changed.</summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>Whether the command can run now.</summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>Runs the action.</summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>Command that calls an action with its parameter, enabled while its predicate holds.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        /// <summary>Creates an always enabled command over <paramref name="execute"/>.</summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>Creates the command over <paramref name="execute"/> and <paramref name="canExecute"/> (null: always enabled).</summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Raised when the enabled state may have changed.</summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>Whether the command can run now with <paramref name="parameter"/>.</summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(ToT(parameter));
        }

        /// <summary>Runs the action with <paramref name="parameter"/>.</summary>
        public void Execute(object parameter)
        {
            _execute(ToT(parameter));
        }

        private static T ToT(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
