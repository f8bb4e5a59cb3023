/*
 * Backs a window that lists the user's projects and cloud share history, working through a
 * ShareHistoryViewModel taken from DataContext. While the window is loaded it listens for
 * user-info updates, so a login made with the cloud tab selected reloads the share list once.
 * Scrolling near the bottom of the share list asks the view model for more data. After a failed
 * load, more loading waits until the user scrolls back up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities.ThreadInvoke;
using Core.GA4Tracing;
using Core.UMS;
using Core.UMS.Model;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;
using Project.Structure;
using Project.Structure.SPrism;
using System;
using System.Collections.Concurrent;
using System.Linq;
using UI.Controls.Controls;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// FileHistoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileHistoryWindow : CustomWindow
    {
        /// <summary>
        /// Assigned in CustomWindow_Loaded; Share_Click calls it, so that handler must run first.
        /// </summary>
        protected IGA4Service _gA4;
        public FileHistoryWindow()
        {
            InitializeComponent();

            Loaded += FileHistoryWindow_Loaded;

            Closed += FileHistoryWindow_Closed;

            VisibilityTopSystemButton = Visibility.Hidden;
        }

        /// <summary>
        /// Detaches the handler added in FileHistoryWindow_Loaded so the UMS singleton stops
        /// calling into a closed window.
        /// </summary>
        private void FileHistoryWindow_Closed(object? sender, EventArgs e)
        {
            UMSCenter.Instance.UpdateUserInfoEvent -= Instance_UpdateUserInfoEvent;
        }

        private void FileHistoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            UMSCenter.Instance.UpdateUserInfoEvent += Instance_UpdateUserInfoEvent;
        }

        private void Instance_UpdateUserInfoEvent(User user)
        {
            // The user-info event is marshalled to the UI thread because the handler reads
            // RB_Cloud and triggers view-model updates.
            FunctionInvoke.InvokeByMainThread(new Action(() =>
            {
                // Reloads only once per window and only while the cloud tab is selected.
                if (isLogined || RB_Cloud.IsChecked == false)
                    return;
                // A non-empty token counts as logged in; isLogined then blocks later updates from
                // reloading again.
                if (!String.IsNullOrEmpty(UMSCenter.User.Token))
                {
                    isLogined = true;
                    this.Share_Click(null, null);
                }
            }));
        }

        public string CurrenUserProject;
        /// <summary>
        /// When set, the cloud tab is selected and shares load as soon as the window loads.
        /// </summary>
        public bool isOpenCloud = false;
        private bool isLogined = false;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
            _gA4.Tracing("File_History", "FH_Prompt_Show", "1");
            // The project list is built on every load, whichever tab starts selected.
            var context = this.DataContext as ShareHistoryViewModel;
            context?.CreateProjectModel();
            if (isOpenCloud)
            {
                RB_Cloud.IsChecked = true;
                Share_Click(null, null);
            }
        }

        private void Share_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("File_History", "FH_Share", "1");
            var context = this.DataContext as ShareHistoryViewModel;
            context?.CreateShareModel(false);
        }

        private void Project_Click(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as ShareHistoryViewModel;
            // The empty-state image shows only when ProjectList has no items.
            this.IMG_NoData_Project.Visibility = context.ProjectList.Any() ? Visibility.Hidden : Visibility.Visible;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            CommonWindowTool.OpenLoginWindow(null, "");
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            //刷新数据，且是回到最顶
            SC_Share.ScrollToVerticalOffset(0);
            var context = this.DataContext as ShareHistoryViewModel;
            context?.OnRefresh();
        }
        /// <summary>
        /// Offset from the previous scroll event, used to detect an upward scroll after a failed
        /// load.
        /// </summary>
        private double _lastScrollPosition;
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var context = this.DataContext as ShareHistoryViewModel;
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            double currentPos = scrollViewer.VerticalOffset;
            // While a load has failed, scrolling never retries; it clears the flag on an upward
            // move of over 30 units, e.g. last 900, current 860 (860 < 870).
            if (context.IsLoadMoreFailed)
            {
                if (currentPos < _lastScrollPosition - 30) //主要是考虑滚动到底再往下拉的情况
                {
                    context.IsLoadMoreFailed = false;
                }
                _lastScrollPosition = currentPos;
                return;
            }

            // Retries when within 30 units of the bottom and not at the top, e.g. ScrollableHeight
            // 1000, offset 975 leaves 25.
            if (scrollViewer.VerticalOffset != 0 &&
                scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset < 30 &&
                context.IsLoadMoreFailed == false)   //防止IOS端滑动到底时，连续自动获取数据，当落底时才可能继续向下滑动触发
            {
                context.RetryLoadData();
            }
            _lastScrollPosition = currentPos;
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the clicked row's HistoryModel project.
            if (e.ClickCount == 2)
            {
                var item = (sender as FrameworkElement)?.DataContext as HistoryModel;
                item?.OpenProjectCommand.Execute(null);
            }
        }
    }
}
