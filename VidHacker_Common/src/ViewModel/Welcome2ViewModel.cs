/*
 * Drives a welcome carousel of eight localized feature items. A slide timer moves CurrentItem
 * forward every timeSpeed milliseconds and wraps around at the end, while a faster progress timer
 * fills ProgressValue from 0 toward 100 over the same span. MoreVisible is visible only while the
 * last item is shown. SelectdChanged jumps to a chosen index and restarts the slide timer, and
 * Stop detaches and stops both timers. Both DispatcherTimers tick on the dispatcher of the thread
 * that creates the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VidHacker_Common;
using VidHacker_Common.Model;

namespace VidHacker_Common.ViewModel
{
    public class Welcome2ViewModel: ModuleBase
    {
        /// <summary>
        /// Milliseconds each slide stays on screen; also the span the progress bar needs to go from
        /// 0 to 100.
        /// </summary>
        private double timeSpeed = 3000; // 定义为成员变量
        /// <summary>
        /// Used as the progress timer interval in milliseconds; together with timeSpeed it sets the
        /// step size.
        /// </summary>
        private double progressFps = 120; // 定义为成员变量
        private DispatcherTimer _timer;
        private DispatcherTimer _progressTimer;
        private int _currentIndex;
        private double _progressValue;
        /// <summary>
        /// LoadItems runs before SetupTimers, so CarouselItems already holds its eight items when
        /// the first tick calls NextItem.
        /// </summary>
        public Welcome2ViewModel()
        {
            CarouselItems = new ObservableCollection<ContentModel>();
            LoadItems();
            SetupTimers();
        }
        private Visibility _moreVisible = Visibility.Collapsed;
        public ICommand BuyCommand { get; }
        public ObservableCollection<ContentModel> CarouselItems { get; set; }

        public Visibility MoreVisible
        {
            get { return _moreVisible; }
            set
            {
                _moreVisible = value;
                OnPropertyChanged(nameof(MoreVisible));
            }
        }
        private ContentModel _currentItem;
        public ContentModel CurrentItem
        {
            get { return _currentItem; }
            set
            {
                _currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public string Url { get; }

        private void SetupTimers()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(timeSpeed); // 使用变量
            _timer.Tick += Timer_Tick;
            _timer.Start();

            // Input priority lets progress ticks be handled ahead of lower-priority dispatcher
            // work, which keeps the bar moving smoothly.
            _progressTimer = new DispatcherTimer(DispatcherPriority.Input);
            _progressTimer.Interval = TimeSpan.FromMilliseconds(progressFps); // 使用变量
            _progressTimer.Tick += ProgressTimer_Tick;
            _progressTimer.Start();
        }
        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // Each tick adds 100 / (3000 / 120) = 4, so the bar reaches 100 after 25 ticks, about
            // 3000 ms. The clamp holds it at 100 when ticks run past the slide change.
            ProgressValue += 100 / (timeSpeed / progressFps); // 根据变量调整进度条更新
            if (ProgressValue >= 100)
            {
                ProgressValue = 100;
            }
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            NextItem();
        }
        private void NextItem()
        {
            // The modulo wraps the last index back to the first: with eight items, index 7 goes to
            // 0.
            _currentIndex = (_currentIndex + 1) % CarouselItems.Count;
            // The "more" element shows only on the last item, which is index 7 with the eight
            // loaded items.
            MoreVisible = _currentIndex == CarouselItems.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
            CurrentItem = CarouselItems[_currentIndex];
            ProgressValue = 0;
        }

        /// <summary>
        /// Jumps straight to the given index, which has to lie in 0..Count-1 or the indexer throws.
        /// Stopping and restarting the slide timer gives the chosen item a full interval. The
        /// progress timer keeps its own phase, so only ProgressValue is reset.
        /// </summary>
        public void SelectdChanged(int selectIndex)
        {
            _currentIndex = selectIndex;
            MoreVisible = _currentIndex == CarouselItems.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
            CurrentItem = CarouselItems[_currentIndex];
            ProgressValue = 0;
            _timer.Stop();
            _timer.Start();
        }
        /// <summary>
        /// Handlers are detached as well as the timers stopped, so a later _timer.Start from
        /// SelectdChanged no longer advances the carousel.
        /// </summary>
        public void Stop()
        {
            _timer.Tick -= Timer_Tick;
            _progressTimer.Tick -= ProgressTimer_Tick;
            _timer?.Stop();
            _progressTimer?.Stop();
        }
        /// <summary>
        /// Adds the eight items in a fixed order, taking each title, tip and image from resources.
        /// It then shows the first item while _currentIndex is still 0, and MoreVisible stays
        /// collapsed.
        /// </summary>
        private void LoadItems()
        {
            ContentModel tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_SmartCut");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_SmartCut_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_smart");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_VoiceEnhancer");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_VoiceEnhancer_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_enhancement");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_CameraCutout");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_CameraCutout_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_remove");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_AI-generatedSubtitles");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_AI-generatedSubtitles_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_subtitle");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_AIAvatarRecord");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_AIAvatarRecord_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_ai");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_MoreCursorStyles");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_MoreCursorStyles_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_mouse");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_OptimizedUIinteractions");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_OptimizedUIinteractions_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_be");
            CarouselItems.Add(tmp);
            tmp = new ContentModel();
            tmp.Title = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_Roadmap");
            tmp.Tip = Resource.Utilities.ResourceManager.GetResourceValue("Welcome_Guide_Roadmap_Tip");
            tmp.ImageName = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Welcome_roadmap");
            CarouselItems.Add(tmp);
            CurrentItem = CarouselItems[0];
        }
    }
}
