using System;
using System.Windows;
using System.Windows.Media.Animation;
using VidHacker_Common.Model.Active;

namespace VidHacker_Common.Utilities.Active
{
    /// <summary>
    /// One campaign as the popup shows it: its UI fades in, and its record is saved once shown.
    /// </summary>
    public class ActiveModel : ActiceModelBase
    {
        /// <summary>Raised when the campaign's upgrade button is used; the popup then closes.</summary>
        public event Action<object> UpgradeEvent;

        public ActiveModel(ActiveInfoModel currentActive) : base(currentActive)
        {
        }

        public void ExcuteAnimation()
        {
            _activeUI?.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
        }

        public void SaveConfig() => WriteConfigToLocal();
    }
}
