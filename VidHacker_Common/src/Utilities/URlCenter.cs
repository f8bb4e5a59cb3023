/*
 * Holds the pieces of the service address and builds full links from them. GetUrl starts from
 * BaseUrl and appends a path chosen by URLType, adding the caller's query text for some types.
 * BuildCopyUrl turns a share link into the text that is copied for sharing. The fields are public
 * and mutable, so reassigning BaseUrl changes every link built afterwards. calriVioGooglePath,
 * however, is composed once at type initialisation and does not follow later changes.
 */
using System;
using Utilities.Extensions;

namespace VidHacker_Common.Utilities
{
    #region Utilities-Url
    public static class URlCenter
    {
        public static string BaseUrl = "https://app.videoshare.example/";

        public static string CheckBaseUrl = "app.videoshare.example";
        public static string CompanyBaseUrl = "https://videoshare.example";

        public static string calriVioRedirectPath = "calrivio-client-success.html";

        public static string calriVioGooglePath = $"https://app.videoshare.example/{calriVioRedirectPath}";

        public static string calriVioFeedbackLink = "recent?feedback=firstpage{0}";

        public static string calriVioRegisterPath = "signup?";

        public static string calriVioForgetPasswordPath = "login/forgot";

        public static string calriVioUpgradeLink = "allazo/pricing?";

        public static string iMobieinteractLink = "video/video-details/questions/{0}?";

        public static string calriVioVideoDetailPath = "video/video-details/comment?page={0}&";
        /// <summary>
        /// Any URLType without a case returns BaseUrl alone. Forget and RedirectUrl ignore
        /// queryStr, while Register and Upgrade append it verbatim. interact and VideoDetail append
        /// it after their path text unchanged, and skip it when it is null or empty.
        /// </summary>
        public static string GetUrl(URLType uRLType, string queryStr = "")
        {
            string result = BaseUrl;
            switch (uRLType)
            {
                case URLType.Forget:
                    result += calriVioForgetPasswordPath;
                    break;
                case URLType.Register:
                    result += calriVioRegisterPath + queryStr;
                    break;
                case URLType.RedirectUrl:
                    result += calriVioRedirectPath;
                    break;
                case URLType.Feadback:
                    result += calriVioFeedbackLink;
                    if (string.IsNullOrEmpty(queryStr))
                    {
                        // Format receives either '' or '&' plus queryStr for the {0} slot of the
                        // feedback path. An empty query ends at 'feedback=firstpage', and 'a=1'
                        // gives 'feedback=firstpage&a=1'.
                        result = result.Format("");
                    }
                    else
                    {
                        result = result.Format("&" + queryStr);
                    }
                    break;
                case URLType.Upgrade:
                    result += calriVioUpgradeLink + queryStr;
                    break;
                case URLType.interact:
                    result += iMobieinteractLink;
                    if (!string.IsNullOrEmpty(queryStr))
                    {
                        result += queryStr;
                    }
                    break;
                case URLType.VideoDetail:
                    result += calriVioVideoDetailPath;
                    if (!string.IsNullOrEmpty(queryStr))
                    {
                        result += queryStr;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Drops the query and fragment of share_url, then appends '?AllaZoVideo# ' and the quoted
        /// name. When a password is given, 'Password=' and the password follow directly after the
        /// closing quote. For example, name N and password p add '?AllaZoVideo# "N"Password=p'. A
        /// null or malformed URL makes Uri throw, and the input is returned unchanged.
        /// </summary>
        public static string BuildCopyUrl(string share_url, string share_name, string share_password)
        {
            try
            {
                var uri = new Uri(share_url);
                var newUriBuilder = new UriBuilder(uri)
                {
                    Query = null,
                    Fragment = null
                };
                var name = $"\"{share_name}\"";
                return newUriBuilder.Uri.AbsoluteUri + "?AllaZoVideo# " + name + (string.IsNullOrEmpty(share_password) ? "" : $"Password={share_password}");
            }
            catch
            {
                return share_url;
            }
        }
    }

    #endregion
}
