/*
 * Base for selectable and checkable models that announce each state change twice, once before and
 * once after the stored value changes. SetSelected and SetChecked load per-instance flags, assign
 * the property, then reset the flags, and GetChangedEventArg reads those flags while the events
 * fire, so they describe only the change in progress. Setting IsSelected or IsChecked directly
 * uses the defaults: events on, child and parent affected, not undo.
 */
using System;

namespace Project.Structure.SModel
{
    public abstract class ModelBase : BindableBase
    {
        private bool isSelected;

        /// <summary>
        /// Declared new, so code holding the object through the base type reaches the inherited
        /// member, not this setter and its events.
        /// </summary>
        public new bool IsSelected
        {
            get { return isSelected; }
            set 
            {
                // Assigning the current value returns here and raises neither event.
                if (value == isSelected)
                {
                    return;
                }
                if (IsCanTriggerSelectionChangeEvent)
                {
                    // Handlers of the changing event still see the old value, since it fires
                    // before SetProperty.
                    OnSelectionChanging();
                }
                SetProperty(ref isSelected, value);
                if (IsCanTriggerSelectionChangeEvent)
                {
                    OnSelectionChanged();
                }
            }
        }
        protected virtual void OnSelectionChanging()
        {
            SelectionChangingEvent?.Invoke(GetChangedEventArg());
        }
        protected virtual void OnSelectionChanged()
        {
            SelectionChangedEvent?.Invoke(GetChangedEventArg());
        }

        private bool _isChangeChild = true;
        private bool _isChangeParent = true;
        protected bool IsCanTriggerSelectionChangeEvent { get; set; } = true;
        private bool _isUndo = false;

        #region 选中控制的依赖属性

        /// <summary>
        /// -1 means no operation id; any value of 0 or less makes GetChangedEventArg fall back to a
        /// hash code.
        /// </summary>
        private int _operateID = -1;
        private bool? isChecked = false;
        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (value == isChecked)
                    return;
                if (IsCanTriggerCheckedChangeEvent)
                {
                    CheckChangingEvent?.Invoke(GetChangedEventArg());
                }
                SetProperty(ref isChecked, value);
                if (IsCanTriggerCheckedChangeEvent)
                {
                    CheckChangedEvent?.Invoke(GetChangedEventArg());
                }
            }
        }
        protected bool IsCanTriggerCheckedChangeEvent { get; set; } = true;

        #endregion 选中控制的依赖属性

        public ModelBase()
        {
        }
        /// <summary>
        /// Each call makes a new args object, so anything a handler sets on the changing args, such
        /// as IsHandled, doesn't carry over to the changed args. Example: SetChecked(true, id: 7)
        /// gives both events Id 7; with the default id -1 each args object gets its own hash code,
        /// so the two Ids can differ.
        /// </summary>
        private ChangedArgs GetChangedEventArg()
        {
            ChangedArgs args = new ChangedArgs() { Model = this, IsAffectChild = _isChangeChild, IsAffectParent = _isChangeParent, IsUndo = _isUndo };
            if (_operateID > 0)
            {
                args.Id = _operateID;
            }
            else
            {
                args.Id = args.GetHashCode();
            }
            return args;
        }

        #region 公开方法

        /// <summary>
        /// 设置是否选中
        /// </summary>
        /// <param name="isSelected">选中或不选中</param>
        /// <param name="isPublishEvent">是否发布选择更改事件</param>
        /// <param name="isAddectChild">是否影响子节点状态</param>
        /// <param name="isAffectParent">是否影响父节点状态</param>
        public void SetSelected(bool isSelected = true, bool isPublishEvent = true, bool isAddectChild = true, bool isAffectParent = true,bool isUndo=false)
        {
            // The flags must be set before the assignment below because the events read them
            // during it; they go back to the defaults right after.
            IsCanTriggerSelectionChangeEvent = isPublishEvent;
            _isChangeChild = isAddectChild;
            _isChangeParent = isAffectParent;
            _isUndo = isUndo;
            IsSelected = isSelected;
            IsCanTriggerSelectionChangeEvent = true;
            _isChangeChild = true;
            _isChangeParent = true;
            _isUndo = false;
        }
        /// <summary>
        /// Same pattern as SetSelected plus an operation id that tags both events; the undo flag
        /// isn't set here, so its events normally report IsUndo false.
        /// </summary>
        public void SetChecked(bool? isChecked, bool isPublishEvent = true, bool isAddectChild = true, bool isAffectParent = true,int id =-1)
        {
            _operateID = id;
            IsCanTriggerCheckedChangeEvent = isPublishEvent;
            _isChangeParent = isAffectParent;
            _isChangeChild = isAddectChild;
            IsChecked = isChecked;
            IsCanTriggerCheckedChangeEvent = true;
            _isChangeChild = true;
            _isChangeParent = true;
            _operateID = -1;
        }

        #endregion

        /// <summary>
        /// Empty hook that derived classes may override.
        /// </summary>
        protected virtual void OnLanguageChanged()
        {
        }

        #region 事件

        public event Action<ChangedArgs> SelectionChangingEvent;
        public event Action<ChangedArgs> SelectionChangedEvent;
        public event Action<ChangedArgs> CheckChangingEvent;
        public event Action<ChangedArgs> CheckChangedEvent;
        #endregion
        /// <summary>
        /// Public entry so outside code can raise a change notification for any property name.
        /// </summary>
        public void RaiseProperty(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// Event data filled by GetChangedEventArg; IsHandled and IsHandledUndo are left false for
    /// handlers to set.
    /// </summary>
    public class ChangedArgs
    {
        public ModelBase Model { get; set; }
        public bool IsHandled { get; set; }
        public bool IsAffectChild { get; set; }
        public bool IsAffectParent { get; set; }
        public bool IsUndo { get; set; }

        /// <summary>
        /// 操作ID
        /// 用来区分各个独立操作的标记。
        /// </summary>
        public int Id { get; set; }
        public bool IsHandledUndo { get; set; }
    }
}
