// Stand-in for the outside analytics client (Core.GA4Tracing, which sent events to Google Analytics 4).
// It sends nothing anywhere: it keeps what the program sets, so the getters return it, and writes each
// event, with the user and device parameters it would have carried, to the trace log.
using System;
using System.Diagnostics;
using System.Globalization;
using Core.GA4Tracing.Model;
using Core.GA4Tracing.Utilities;
using Utilities.Config;

namespace Core.GA4Tracing
{
    public interface IGA4Service
    {
        string Plan { get; }
        string UserID { get; }
        string UserType { get; }
        string ConfigStr { get; }
        /// <summary>Asked at each event for the parameters of the moment (language, user state).</summary>
        event Func<GA4AdditionalParameter> AdditionalParameterCallBack;
        void Tracing(string category, string action, string label = "", bool check_more = false, string label1 = "");
        /// <summary>A step of the new-user funnel, named by its config key.</summary>
        void TracingNewUser(string category, CSecondNodeKey step, string label);
        void TraceCrush(string crashInfo);
        void SetPlan(string plan);
        void SetUserID(string userId);
        void SetUserType(string userType);
        void SetConfig(string config);
        void SetProjectID(string projectId);
        void SetNewUserParam(int releaseDate);
        void SetFirstOpenDate(long firstOpenTicks);
        void SetTraceParameter(string version, string trackSource, string cpu);
        void SetDeviceinfo(string systemVersion, string cpu);
        string getCountry();
    }

    public class GA4Service : IGA4Service
    {
        public string Plan { get; private set; }
        public string UserID { get; private set; }
        public string UserType { get; private set; }
        public string ConfigStr { get; private set; }
        public event Func<GA4AdditionalParameter> AdditionalParameterCallBack;
        string projectId, version, trackSource, cpu, systemVersion;
        int releaseDate;
        long firstOpenTicks;

        public void Tracing(string category, string action, string label = "", bool check_more = false, string label1 = "")
        {
            var more = AdditionalParameterCallBack?.Invoke();
            Trace.TraceInformation($"GA4 event {category}/{action} label={label} label1={label1} user={UserID} type={UserType} plan={Plan}"
                + $" state={more?.UserState} lang={more?.Language} project={projectId} version={version} source={trackSource} os={systemVersion}"
                + $" cpu={cpu} country={getCountry()} release={releaseDate} first_open={(firstOpenTicks > 0 ? new DateTime(firstOpenTicks).ToString("yyyy-MM-dd") : "")}");
        }

        public void TracingNewUser(string category, CSecondNodeKey step, string label) => Tracing(category, step.ToString(), label);
        public void TraceCrush(string crashInfo) => Trace.TraceError($"GA4 crash report (version {version}, os {systemVersion}): {crashInfo}");
        public void SetPlan(string plan) => Plan = plan;
        public void SetUserID(string userId) => UserID = userId;
        public void SetUserType(string userType) => UserType = userType;
        public void SetConfig(string config) => ConfigStr = config;
        public void SetProjectID(string projectId) => this.projectId = projectId;
        public void SetNewUserParam(int releaseDate) => this.releaseDate = releaseDate;
        public void SetFirstOpenDate(long firstOpenTicks) => this.firstOpenTicks = firstOpenTicks;

        public void SetTraceParameter(string version, string trackSource, string cpu)
        {
            this.version = version;
            this.trackSource = trackSource;
            this.cpu = cpu;
        }

        public void SetDeviceinfo(string systemVersion, string cpu)
        {
            this.systemVersion = systemVersion;
            this.cpu = cpu;
        }

        public string getCountry() => QueryCountry.QueryCountryCode();
    }
}

namespace Core.GA4Tracing.Model
{
    public class GA4AdditionalParameter
    {
        public string Language { get; set; }
        public string UserState { get; set; }
    }
}

namespace Core.GA4Tracing.Utilities
{
    /// <summary>The user's country for analytics, taken from the system's region (the client asked a web lookup).</summary>
    public static class QueryCountry
    {
        static string code;
        public static string QueryCountryCode() => code ??= RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
