/*
 * Loads the signed-in user's privilege data and turns it into display text and table rows for an
 * order information popup. The constructor starts GetInfo with the loading flag on, and each
 * language change runs it again without the flag, so every string is rebuilt in the new language.
 * GetInfo fetches the data through FunctionInvoke.InvokeByThread and sets Title and Time from the
 * plan. It then passes the device, cloud-space and points parts to GetDevices, GetSpace and
 * GetPoints, each of which sets a summary string and replaces its whole list. CalculateSize and
 * GetShowDate format the values placed in those rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VidHacker_Common.Model;
using Core.UMS;
using Core.UMS.Model;
using Resource.Utilities;
using Utilities;
using Utilities.Extensions;
using Utilities.ThreadInvoke;

namespace VidHacker_Common.ViewModel
{
    /// <summary>
    /// 订单信息弹窗
    /// </summary>
    class OrderInfoWindowViewModel : ModuleBase
    {
        /// <summary>
        /// Rows for the device table: a header row, then one row per bound device.
        /// </summary>
        private ObservableCollection<KeyVal> deviceList = null;
        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<KeyVal> DeviceList
        {
            get
            {
                return deviceList;
            }
            set
            {
                SetProperty(ref deviceList, value);
            }
        }

        private ObservableCollection<KeyVal> spaceList = null;
        /// <summary>
        /// 空间列表
        /// </summary>
        public ObservableCollection<KeyVal> SpaceList
        {
            get
            {
                return spaceList;
            }
            set
            {
                SetProperty(ref spaceList, value);
            }
        }

        private ObservableCollection<KeyVal> pointsList = null;
        /// <summary>
        /// 点数列表
        /// </summary>
        public ObservableCollection<KeyVal> PointsList
        {
            get
            {
                return pointsList;
            }
            set
            {
                SetProperty(ref pointsList, value);
            }
        }

        private bool isLoading = false;
        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        /// <summary>
        /// This class only ever sets this flag to true: on missing data, on an error callback or on
        /// an exception while starting the fetch.
        /// </summary>
        private bool isNoData = false;
        /// <summary>
        /// 是否没有数据
        /// </summary>
        public bool IsNoData
        {
            get
            {
                return isNoData;
            }
            set
            {
                SetProperty(ref isNoData, value);
            }
        }

        public OrderInfoWindowViewModel()
        {
            // The lists start empty so bindings have a collection before the data arrives.
            DeviceList = new ObservableCollection<KeyVal>();
            SpaceList = new ObservableCollection<KeyVal>();
            pointsList = new ObservableCollection<KeyVal>();

            GetInfo(false);

            // Each language change fetches from the server again, because every row text comes
            // from resources and the request carries the current language.
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        }

        private void Instance_LanguageChangedEvent()
        {
            GetInfo(true);
        }

        private string title = null;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                SetProperty(ref title, value);
            }
        }

        private string time = null;
        /// <summary>
        /// 时间
        /// </summary>
        public string Time
        {
            get
            {
                return time;
            }
            set
            {
                SetProperty(ref time, value);
            }
        }

        private string myDevice = null;
        /// <summary>
        /// 我的设备
        /// </summary>
        public string MyDevice
        {
            get
            {
                return myDevice;
            }
            set
            {
                SetProperty(ref myDevice, value);
            }
        }

        private string mySpace = null;
        /// <summary>
        /// 我的空间
        /// </summary>
        public string MySpace
        {
            get
            {
                return mySpace;
            }
            set
            {
                SetProperty(ref mySpace, value);
            }
        }

        private string point = null;
        /// <summary>
        /// 我的积分
        /// </summary>
        public string Point
        {
            get
            {
                return point;
            }
            set
            {
                SetProperty(ref point, value);
            }
        }

        /// <summary>
        /// 获取绑定设备
        /// </summary>
        private void GetDevices(BindDetail bindDetail)
        {
            string myDeviceKey = ResourceManager.GetResourceValue("Benefits_Device");

            // A null detail or missing counts fall back to 0, giving "0/0"; for example, 2 of 3
            // bound devices puts "2/3" into the resource format string.
            MyDevice = string.Format(myDeviceKey, string.Format("{0}/{1}", bindDetail?.HasBind ?? 0, bindDetail?.MaxBind ?? 0));

            List<KeyVal> list = new List<KeyVal>();

            // With devices, a header row comes first and the final device row is a LastKeyVal.
            // With none, the header itself is the LastKeyVal. So the list is never empty and
            // always ends in a LastKeyVal.
            if (bindDetail?.BindDevices != null && bindDetail.BindDevices?.Count > 0)
            {
                list.Add(new KeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Device_Name"), Value = ResourceManager.GetResourceValue("Benefits_Device_Status") });

                for (int i = 0; i < bindDetail.BindDevices.Count; i++)
                {
                    // Every bound device shows the same activated status text; the data used here
                    // carries no per-device status.
                    string value = ResourceManager.GetResourceValue("Benefits_Device_Status_Activate");

                    KeyVal keyVal = null;
                    if (i == bindDetail.BindDevices.Count - 1)
                    {
                        keyVal = new LastKeyVal() { Key = bindDetail.BindDevices[i], Value = value };
                    }
                    else
                    {
                        keyVal = new KeyVal() { Key = bindDetail.BindDevices[i], Value = value };
                    }
                    list.Add(keyVal);
                }
            }
            else
            {
                list.Add(new LastKeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Device_Name"), Value = ResourceManager.GetResourceValue("Benefits_Device_Status") });
            }

            // A new collection is assigned instead of clearing the old one, so the SetProperty
            // notification makes the view bind to the new rows.
            DeviceList = new ObservableCollection<KeyVal>(list);
        }

        /// <summary>
        /// 获取空间
        /// </summary>
        private void GetSpace(CloudDetail cloudDetail)
        {
            string mySpcaeKey = ResourceManager.GetResourceValue("Benefits_Space");

            // Both used and total go through CalculateSize; for example, 512 used of 2048 shows
            // "512MB/2G".
            MySpace = string.Format(mySpcaeKey, string.Format("{0}/{1}", CalculateSize(cloudDetail?.Used ?? 0), CalculateSize(cloudDetail?.Total ?? 0)));

            List<KeyVal> list = new List<KeyVal>();
            // Follows the same row pattern as GetDevices, but with three columns (plan name,
            // formatted size and expiry date) and the last row built as LastTripleKeyVal.
            if (cloudDetail?.Detail != null && cloudDetail.Detail?.Count > 0)
            {
                list.Add(new TripleKeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Plan"), Value = ResourceManager.GetResourceValue("Benefits_Space_Size"), Value2 = ResourceManager.GetResourceValue("Benefits_Limited") });

                for (int i = 0; i < cloudDetail.Detail.Count; i++)
                {
                    TripleKeyVal keyVal = null;
                    if (i == cloudDetail.Detail.Count - 1)
                    {
                        keyVal = new LastTripleKeyVal() { Key = cloudDetail.Detail[i].Plan, Value = CalculateSize(cloudDetail.Detail[i].Total), Value2 = GetShowDate(cloudDetail.Detail[i].Expiration) };
                    }
                    else
                    {
                        keyVal = new TripleKeyVal() { Key = cloudDetail.Detail[i].Plan, Value = CalculateSize(cloudDetail.Detail[i].Total), Value2 = GetShowDate(cloudDetail.Detail[i].Expiration) };
                    }
                    list.Add(keyVal);
                }
            }
            else
            {
                list.Add(new LastTripleKeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Plan"), Value = ResourceManager.GetResourceValue("Benefits_Space_Size"), Value2 = ResourceManager.GetResourceValue("Benefits_Limited") });
            }
            SpaceList = new ObservableCollection<KeyVal>(list);
        }

        /// <summary>
        /// 获取积分
        /// </summary>
        private void GetPoints(IntelligencePoints pointsDetail)
        {
            string myPointsKey = ResourceManager.GetResourceValue("Benefits_Score");

            // Points are shown as raw numbers; for example, 30 used of 100 gives "30/100".
            Point = string.Format(myPointsKey, string.Format("{0}/{1}", pointsDetail?.Used ?? 0, pointsDetail?.Total ?? 0));

            List<KeyVal> list = new List<KeyVal>();
            // Works like GetSpace, but the middle column is the points count as text instead of a
            // formatted size.
            if (pointsDetail?.Detail != null && pointsDetail.Detail?.Count > 0)
            {
                list.Add(new TripleKeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Plan"), Value = ResourceManager.GetResourceValue("Benefits_Score_Size"), Value2 = ResourceManager.GetResourceValue("Benefits_Limited") });

                for (int i = 0; i < pointsDetail.Detail.Count; i++)
                {
                    KeyVal keyVal = null;
                    if (i == pointsDetail.Detail.Count - 1)
                    {
                        keyVal = new LastTripleKeyVal() { Key = pointsDetail.Detail[i].Plan, Value = pointsDetail.Detail[i].Points.ToString(), Value2 = GetShowDate(pointsDetail.Detail[i].Expiration) };
                    }
                    else
                    {
                        keyVal = new TripleKeyVal() { Key = pointsDetail.Detail[i].Plan, Value = pointsDetail.Detail[i].Points.ToString(), Value2 = GetShowDate(pointsDetail.Detail[i].Expiration) };
                    }
                    list.Add(keyVal);
                }
            }
            else
            {
                list.Add(new LastTripleKeyVal() { Key = ResourceManager.GetResourceValue("Benefits_Plan"), Value = ResourceManager.GetResourceValue("Benefits_Score_Size"), Value2 = ResourceManager.GetResourceValue("Benefits_Limited") });
            }
            PointsList = new ObservableCollection<KeyVal>(list);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        private void GetInfo(bool isRefresh)
        {
            try
            {
                // A language refresh leaves IsLoading false, so existing content stays shown
                // without a loading state; only the first load turns it on.
                if (isRefresh)
                {
                    IsLoading = false;
                }
                else
                {
                    IsLoading = true;
                }
                // The error callback marks no data and the final callback clears IsLoading, so the
                // loading state ends whether the fetch succeeds or fails.
                FunctionInvoke.InvokeByThread(() =>
                {
                    string accessToken = UMSCenter.User.Token;
                    // Without a token nothing is fetched or changed, and IsNoData keeps its
                    // current value.
                    if (!accessToken.IsNullOrEmpty())
                    {
                        // Passes the current language to the service before requesting the data.
                        UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);

                        PrivilegeData data = UMSCenter.GetPrivilegeData(accessToken);

                        if (data != null)
                        {
                            bool isLifeTime = false;

                            // Title depends on the plan version string; an unknown or null version
                            // matches no case and leaves Title unchanged. Only the lifetime case
                            // sets isLifeTime.
                            switch (data.UserPrivilege?.PlanVersion)
                            {
                                case "AllaZo Timed Premium":
                                    Title = ResourceManager.GetResourceValue("Benefits_PlanName_Limited");
                                    break;
                                case "AllaZo Monthly Premium":
                                    Title = ResourceManager.GetResourceValue("Benefits_PlanName_Month");
                                    break;
                                case "AllaZo Yearly Premium":
                                    Title = ResourceManager.GetResourceValue("Benefits_PlanName_Yeaer");
                                    break;
                                case "AllaZo Lifetime Premium":
                                    Title = ResourceManager.GetResourceValue("Benefits_PlanName_LifeTime");
                                    isLifeTime = true;
                                    break;
                            }

                            // Lifetime plans show fixed text and other paid plans show the expiry.
                            // A free plan or an empty expiry leaves Time unchanged.
                            if (isLifeTime)
                            {
                                Time = ResourceManager.GetResourceValue("Account_LifeTime");
                            }
                            else if (UMSCenter.PlanType != PlanType.Free)
                            {
                                string time = data.UserPrivilege?.ExpirationAt;
                                if (!time.IsNullOrEmpty())
                                {
                                    // Keeps the text before the first space, so a value holding
                                    // both a date and a time shows only the date part.
                                    Time = string.Format(ResourceManager.GetResourceValue("Account_ExpiredTime"), time.Split(' ')[0]);
                                }
                            }

                            // These are called even when a part is null; each method then shows
                            // zero counts and a header-only table.
                            GetDevices(data.BindDetail);
                            GetSpace(data.CloudDetail);
                            GetPoints(data.PointsDetail);
                        }
                        else
                        {
                            IsNoData = true;
                        }
                    }
                }, (error) =>
                {
                    IsNoData = true;
                }, (fin) =>
                {
                    IsLoading = false;
                });
            }
            catch (Exception ex)
            {
                // This catch only sees exceptions thrown while the call is being started; failures
                // inside the delegate go to the error callback instead.
                IsNoData = true;
                IsLoading = false;
            }
        }

        /// <summary>
        /// 得到日期字符
        /// </summary>
        private string GetShowDate(string dateStr)
        {
            // Uses the application's chosen culture; if the name is invalid or unsupported,
            // construction throws and the system's current culture is used.
            System.Globalization.CultureInfo culture;
            try
            {
                culture = new System.Globalization.CultureInfo(LanguageSwitchTool.Instance.CultureName);
            }
            catch
            {
                culture = System.Globalization.CultureInfo.CurrentCulture;
            }

            DateTime outPut;
            // Parsing follows the current culture's rules, while output uses the chosen culture's
            // short date pattern "d". Text that cannot be parsed, including null, is returned
            // unchanged.
            if (DateTime.TryParse(dateStr, out outPut))
            {
                return outPut.ToString("d", culture);
            }
            return dateStr;
        }

        /// <summary>
        /// 计算大小
        /// </summary>
        private string CalculateSize(long size)
        {
            // Treats size as megabytes. Values of 1024 or more are shown in G: 2048 gives "2G"
            // because it divides evenly, and 1536 gives "1.50G". Values below 1024, including 0
            // and negatives, are shown as the plain number with MB, so 500 gives "500MB".
            string s = string.Empty;
            if (size >= 1024)
            {
                double i = size / 1024.0;
                if (size % 1024.0 == 0)
                {
                    s = string.Format("{0}G", i.ToString("0"));
                }
                else
                {
                    s = string.Format("{0}G", i.ToString("0.00"));
                }
            }
            else if (size < 1 && size > 0)
            {
                double i = size * 1024;
                s = string.Format("{0}KB", i.ToString("0"));
            }
            else
            {
                s = string.Format("{0}MB", size.ToString());
            }

            return s;
        }

    }
}
