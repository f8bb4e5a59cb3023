using System;
using Project.Structure.SModel;

namespace Module.AnyQuestionnaire.Bindable
{
    /// <summary>
    /// The module's names for the project's BindableBase and RelayCommand.
    /// </summary>
    public abstract class PropertyChangable : BindableBase
    {
    }

    public class RelayCommand : Project.Structure.SModel.RelayCommand
    {
        public RelayCommand(Action action) : base(action) { }
    }

    public class RelayCommand<T> : Project.Structure.SModel.RelayCommand<T>
    {
        public RelayCommand(Action<T> action) : base(action) { }
    }
}
