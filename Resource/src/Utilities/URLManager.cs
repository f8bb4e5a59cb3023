/*
 * Builds the store and web links the application opens, each carrying query parameters for
 * product, operating system, version, source, swid and user state. One URLManager instance,
 * created on first use under a lock, holds these values. The constructor reads the version
 * resource and works out the OS string, while SetSwid, SetUserid and the public URL_Source setter
 * supply the rest. The static Get methods either append the parameters to a string or, in
 * GetBuyURLParam, merge them into an existing query. Values are read when a link is built, so
 * later setter calls change later links.
 */
using Microsoft.Win32;
using System;
using System.Text;

namespace Resource.Utilities
{
    public class URLManager
    {
        static private URLManager _instance = null;

        /// <summary>
        /// Read once in the constructor. The static link builders read the resource again; only
        /// GetURLTrackingParameters uses this property.
        /// </summary>
        public string URL_Version { get; private set; }

        /// <summary>
        /// 购买来源
        /// </summary>
        public string URL_Source { get;  set; }

        /// <summary>
        /// 购买入口
        /// </summary>
        public string URL_Swid { get; private set; }

        /// <summary>
        /// 广告ID
        /// </summary>
        public string URL_Sid { get; private set; }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string URL_SystemOS { get; private set; } = "win64.0";


        /// <summary>
        /// 用户级别
        /// </summary>
        public string URL_Userid { get; private set; } = "Out";

        private URLManager()
        {
            URL_Version = ResourceManager.GetResourceValue("Product_Version_GA");
            InitTackingParameters();
        }

        /// <summary>
        /// 获取URL地址管理实例
        /// </summary>
        static public URLManager Instance
        {
            get
            {
                // The check and the creation both sit inside the lock, so concurrent first calls
                // still build exactly one instance.
                lock (_lockInit)
                {
                    if (_instance is null)
                    {

                        _instance = new URLManager();

                    }
                    return _instance;
                }
            }
        }

        private void InitTackingParameters()
        {
            InitSwid();

            InitOS();
        }

        private void InitSwid()
        {
        }

        private void InitOS()
        {
            // If the OS version string cannot be parsed, URL_SystemOS keeps its default "win64.0".
            var version = global::Utilities.Win32.WindowsTool.GetOSInfo("Version");
            if (!Version.TryParse(version, out var osver))
                return;

            // For example, version 10.0.19045 on a 64-bit system gives "win64.10".
            string winType = GetOSType(osver);
            winType += ".";
            winType += GetOSSystemName(osver);

            URL_SystemOS = winType;


        }

        static private string GetOSType(Version osver)
        {
            // Bitness comes from the running system, not from the version passed in.
            return Environment.Is64BitOperatingSystem ? "win64" : "win32";
        }

        static private string GetOSSystemName(Version osver)
        {
            // Version 6.1 gives "7", and 6.2 and 6.3 both give "8". Other versions fall back to
            // major.minor under majors 6 and 10, so 6.0 gives "6.0", and to the major number alone
            // otherwise, so 5.1 gives "5".
            switch (osver.Major)
            {
                case 6:
                    switch (osver.Minor)
                    {
                        case 1:// 7
                            return "7";

                        case 2:// 8,8.1
                        case 3:

                            return "8";

                        default:
                            return $"{osver.Major}.{osver.Minor}";
                    }

                case 10:
                    // Windows 11 reports major version 10, so it is told apart by build number
                    // before the minor switch; 10.0.22631 gives "11".
                    if (osver.Build >= 22000)
                    {
                        return "11";
                    }
                    switch (osver.Minor)
                    {
                        case 0:
                        case 1:
                            return "10";

                        default:
                            return $"{osver.Major}.{osver.Minor}";

                    }

                default:
                    return $"{osver.Major}";
            }


        }

        static public void SetSwid(SwidType swid)
        {
            // Stores the enum's integer value as text. The builders later pad it to two digits, so
            // a value of 3 is sent as swid=03.
            Instance.URL_Swid = ((int)swid).ToString();

        }

        static public void SetSwid(string swid)
        {
            Instance.URL_Swid = swid;

        }

        static public void SetUserid(string userid)
        {
            Instance.URL_Userid = userid;

        }

        static public string GetURL(string url)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(url);

            if (!url.Contains("?product=fs"))
                sb.Append("?product=fs");

                sb.Append($"&os={Instance.URL_SystemOS}");

            sb.Append($"&v={ResourceManager.GetResourceValue("Product_Version_GA")}");

            sb.Append($"&source={Instance.URL_Source}");

            sb.Append($"&swid={Instance.URL_Swid.ToString().PadLeft(2, '0')}");

            sb.Append($"&user_state={Instance.URL_Userid}");


            

            return sb.ToString();
        }

        static public string GetBlackFridayURL()
        {
            StringBuilder sb = new StringBuilder();
            var url = ResourceManager.GetResourceValue("URL_Store");
            sb.Append(url);
            //添加参数
            SetBaseParm(sb);

            sb.Append("&activity=blackfriday");

            return sb.ToString();
        }
        static public string GetBuyURL() 
        {
            StringBuilder sb = new StringBuilder();
            var url = ResourceManager.GetResourceValue("URL_Store");
            sb.Append(url);
            SetBaseParm(sb);
            return sb.ToString();
        }
        /// <summary>
        /// These store links differ only in the link value appended after the base parameters.
        /// </summary>
        static public string GetBuyAIURL()
        {
            StringBuilder sb = new StringBuilder();
            var url = ResourceManager.GetResourceValue("URL_Store");
            sb.Append(url);
            SetBaseParm(sb);
            sb.Append("&link=buy-credits.htm");
            return sb.ToString();
        }
        
        static public string GetBuy1To2URL()
        {
            StringBuilder sb = new StringBuilder();
            var url = ResourceManager.GetResourceValue("URL_Store");
            sb.Append(url);
            SetBaseParm(sb);
            sb.Append("&link=upgrade/to-allazo-2.htm");
            return sb.ToString();
        }

        static public string GetBuyCloudURL()
        {
            StringBuilder sb = new StringBuilder();
            var url = ResourceManager.GetResourceValue("URL_Store");
            sb.Append(url);
            SetBaseParm(sb);
            sb.Append("&link=upgrade/cloud-storage.htm");
            return sb.ToString();
        }
        static public string GetBuyURLParam(string url)
        {
            // 检查URL是否为空或只包含空白字符
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }

            try
            {
                // 创建UriBuilder实例
                var uriBuilder = new UriBuilder(url);

                // 解析URL的查询字符串
                var qs = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);

                // 使用NameValueCollection的索引器来设置或更新查询参数
                qs["product"] = "fs";
                qs["os"] = Instance.URL_SystemOS;
                qs["v"] = ResourceManager.GetResourceValue("Product_Version_GA");
                qs["source"] = Instance.URL_Source;
                qs["swid"] = Instance.URL_Swid.ToString().PadLeft(2, '0');
                qs["user_state"] = Instance.URL_Userid;

                // 更新UriBuilder的查询字符串
                uriBuilder.Query = qs.ToString();

                // 返回最终构建的完整URL
                return uriBuilder.Uri.AbsoluteUri;
            }
            catch (Exception)
            {
                // 如果解析或构建URL过程中发生错误，返回原始URL
                return url;
            }
        }
        //添加基础参数
        static private void SetBaseParm(StringBuilder builder) 
        {
            // Always opens a new query with "?", so the base URL passed in needs no query of its
            // own. Every caller passes the URL_Store resource.
            builder.Append("?product=fs");
            builder.Append($"&os={Instance.URL_SystemOS}");
            builder.Append($"&v={ResourceManager.GetResourceValue("Product_Version_GA")}");
            builder.Append($"&source={Instance.URL_Source}");
            builder.Append($"&swid={Instance.URL_Swid.ToString().PadLeft(2, '0')}");
            builder.Append($"&user_state={Instance.URL_Userid}");

        }

        /// <summary>
        /// Guards the creation of _instance in Instance.
        /// </summary>
        static private object _lockInit = new object();

        /// <summary>
        /// Builds a query from the instance's own fields, with product=dk, the stored URL_Version,
        /// the swid unpadded and no user_state.
        /// </summary>
        private string GetURLTrackingParameters()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("?product=dk");

            sb.Append($"&os={URL_SystemOS}");

            sb.Append($"&v={URL_Version}");

            sb.Append($"&source={URL_Source}");

            sb.Append($"&swid={URL_Swid}");

            return sb.ToString();
        }
    }
}
