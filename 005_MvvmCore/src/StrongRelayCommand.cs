using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core
{
    /// <summary>
    /// Keeps its own strong references to the delegates and exposes them.
    /// </summary>
    public class StrongRelayCommand : RelayCommand
    {
        private readonly Action _execute;

        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public StrongRelayCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public StrongRelayCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute, false)
        {
            // This check runs after the base constructor, so the base sees a null execute first.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;

            _canExecute = canExecute;
        }

        public Action ExecuteAction => _execute;

        public Func<bool> CanExecuteFunction => _canExecute;
    }
}
