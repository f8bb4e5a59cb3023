/*
 * Loads the order list from UMSCenter into a bindable collection, newest first, and lets the view
 * copy a TextBlock's Tag text to the clipboard. The constructor wires CopyCommand and then starts
 * the fetch on a worker thread. IsLoading stays true until the completion callback replaces
 * OrderList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.UMS;
using Core.UMS.Model;
using Prism.Commands;
using Resource.Utilities;
using Utilities.ThreadInvoke;

namespace VidHacker_Common.ViewModel
{
    internal class OrderInfoCnViewModel : ModuleBase
    {
        /// <summary>
        /// 复制指令
        /// </summary>
        public ICommand copyCommand;

        public OrderInfoCnViewModel()
        {
            CopyCommand = new DelegateCommand<TextBlock>(OnCopy);

            GetOrderInfo();
        }

        #region  Command

        /// <summary>
        /// 复制指令
        /// </summary>
        public ICommand CopyCommand
        {
            get { return copyCommand; }
            set
            {
                SetProperty(ref copyCommand, value);
            }
        }

        /// <summary>
        /// Copies the Tag text and shows the given block for about three seconds, then hides it
        /// again on the main thread. Each click schedules its own hide, so an earlier click's timer
        /// can hide the block before a later click's three seconds are up.
        /// </summary>
        private void OnCopy(TextBlock block)
        {
            Clipboard.SetText(block.Tag?.ToString());
            block.Visibility = Visibility.Visible;
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                Thread.Sleep(3000);

                FunctionInvoke.InvokeByMainThread(() =>
                {
                    block.Visibility = Visibility.Hidden;
                });
            });
        }
        #endregion

        #region 属性

        private ObservableCollection<OrderServiceInfo> orderList = new ObservableCollection<OrderServiceInfo>();
        public ObservableCollection<OrderServiceInfo> OrderList
        {
            get { return orderList; }
            set { SetProperty(ref orderList, value); }
        }


        private bool isLoading = false;

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }
        #endregion

        #region 方法


        /// <summary>
        /// 获取订单信息
        /// </summary>
        private void GetOrderInfo()
        {
            try
            {
                IsLoading = true; //显示loading
                var tempList = new List<OrderServiceInfo>();

                FunctionInvoke.InvokeByThread(() =>
                {
                    //改变Header的语言信息为服务器，然后再获取对应的列表
                    UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);

                    var temp = UMSCenter.GetOrderList();
                    // A null result leaves tempList empty, so OrderList becomes an empty
                    // collection instead of keeping the old one.
                    if (temp != null)
                    {
                        temp = temp.OrderByDescending(o => o.created_at).ToList();
                        tempList.AddRange(temp);
                    }
                }, error =>
                {
                }, fin =>
                {
                    // A new collection is assigned instead of refilling the old one, so the setter
                    // raises one change notification and bindings pick up the whole list. The
                    // error callback is empty, so this completion callback is where the loading
                    // state is cleared.
                    OrderList = new ObservableCollection<OrderServiceInfo>(tempList);

                    IsLoading = false;
                });
            }
            catch (Exception)
            {
                IsLoading = false;
            }
        }

        #endregion
    }
}
