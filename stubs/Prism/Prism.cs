// Stand-in for the Prism MVVM library (Prism.Core/Prism.Wpf, not served here): only the command
// classes the view models build, plus the Prism.Events and Prism.Regions namespaces that some
// files import without using anything from them.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>A command that runs its action and can always execute.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        public DelegateCommand(Action execute) { _execute = execute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
    }

    /// <summary>A command that passes its parameter, cast to T, to its action.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        public DelegateCommand(Action<T> execute) { _execute = execute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute((T)parameter);
    }
}

namespace Prism.Events { internal static class Placeholder { } }

namespace Prism.Regions { internal static class Placeholder { } }
