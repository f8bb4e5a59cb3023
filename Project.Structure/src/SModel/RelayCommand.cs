/*
 * Two ICommand implementations that wrap delegates, one without and one with a typed parameter.
 * Both route CanExecuteChanged through WPF's CommandManager, so re-evaluation happens when WPF
 * requeries or when RaiseCanExecuteChanged is called, which requeries every command, not just this
 * one.
 */
using System;
using System.Windows.Input;

namespace Project.Structure.SModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action mAction;
        private readonly Func<bool> mcanAction;

        /// <summary>
        /// Handlers go onto the static RequerySuggested event instead of being stored in this
        /// object.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// action is stored unchecked and invoked by Execute, so it must not be null; a null
        /// canAction means always executable.
        /// </summary>
        public RelayCommand(Action action, Func<bool> canAction = null)
        {
            mAction = action;
            mcanAction = canAction;
        }

        public bool CanExecute(object parameter)
        {
            if (mcanAction != null)
            {
                // An exception from the predicate is swallowed and reported as not executable.
                try
                {
                    return mcanAction();
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        public void Execute(object parameter)
        {
            // Execute re-checks CanExecute, so a direct call while the predicate is false does
            // nothing.
            if (CanExecute(parameter))
                mAction();
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> mAction;
        private readonly Func<T, bool> mcanAction;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public RelayCommand(Action<T> action, Func<T, bool> canAction = null)
        {
            mAction = action;
            mcanAction = canAction;
        }

        /// <summary>
        /// No try/catch here, unlike the non-generic class, so a predicate exception propagates to
        /// the caller.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (mcanAction != null)
            {
                // A null parameter with a value-type T becomes default(T), e.g. 0 for
                // RelayCommand<int>; any other parameter is cast to T and throws if it isn't one.
                if (parameter == null && typeof(T).IsValueType)
                {
                    return mcanAction(default(T));
                }
                return mcanAction((T)parameter);
            }
            return true;
        }

        /// <summary>
        /// Unlike the non-generic class, Execute doesn't consult CanExecute first.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter == null && typeof(T).IsValueType)
            {
                mAction(default(T));
            }
            else
            {
                mAction((T)parameter);
            }
        }

    }
}
