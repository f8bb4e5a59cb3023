// Stand-in for the outside account service client (Core.UMS: sign-in, account, purchases). There is
// no server: accounts live in UMSAccounts.json in the app's config folder, so a kept login survives a
// restart and the program's other processes see the same accounts. Every account is unpaid (free
// plan, no AI credits, no cloud space): the file keeps no plan, and only a test's own call to the
// internal SetAccountPlan gives one, held in memory for that run; no code ever activates.
// Failures set LastErrorCode/LastErrors/LastErrorKey as the service's answers did.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Core.Json;
using Core.UMS.Model;
using Core.UMS.Model.ShareModels;
using Utilities.AppTool;
using Utilities.EncryptAndDecrypt;

[assembly: InternalsVisibleTo("Tests")]

namespace Core.UMS
{
    public partial class UMSCenter
    {
        internal class Account
        {
            public string Email, Name, Salt, Hash, ResetCode;
            public DateTime ResetUntil;
            public List<string> Tokens = new List<string>();
            public List<share_item> Shares = new List<share_item>();
            public long CloudUsed() => Shares.Sum(s => (long)Math.Max(0, s.size));
            // The plan is not public, so it is neither written to nor read from the accounts file.
            (UserType Type, long CloudTotal, long Points, long PointsUsed) Plan => plans.TryGetValue(Email ?? "", out var p) ? p : (UserType.Free, 0, 0, 0);
            internal UserType Type => Plan.Type;
            internal long CloudTotal => Plan.CloudTotal;
            internal long Points => Plan.Points;
            internal long PointsUsed { get => Plan.PointsUsed; set => plans[Email] = Plan with { PointsUsed = value }; }
        }

        /// <summary>Plans SetAccountPlan gave in this run, by email; nothing else gives one.</summary>
        static readonly Dictionary<string, (UserType Type, long CloudTotal, long Points, long PointsUsed)> plans =
            new Dictionary<string, (UserType, long, long, long)>(StringComparer.OrdinalIgnoreCase);

        internal class Store
        {
            public List<Account> Accounts = new List<Account>();
            /// <summary>Token of the login kept for the next start.</summary>
            public string Session;
        }

        static readonly object Gate = new object();
        static string ConfigPath(string name) => Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), name);

        public static UMSCenter Instance { get; } = new UMSCenter();
        public static User User { get; private set; } = new User();
        public static UserType UserType => string.IsNullOrEmpty(User.Token) ? UserType.NotLoged : User.UserType;
        public static PlanType PlanType => UserType == UserType.NotLoged || UserType == UserType.Free ? PlanType.Free : PlanType.Paid;
        public static bool IsGroupBuy { get; private set; }
        /// <summary>True after an account was registered in this run; the program clears it.</summary>
        public static bool IsNewUser_2606 { get; set; }
        public static bool IsUserCreditNew => PointsInfo.total > 0 && PointsInfo.used == 0;
        public static ActivityData ActivityInfo { get; private set; } = new ActivityData();
        public static CloudData CloudInfo { get; private set; } = new CloudData();
        public static PointsData PointsInfo { get; private set; } = new PointsData();
        public static string LastErrors { get; private set; }
        public static string LastErrorCode { get; private set; }
        public static string LastErrorKey { get; private set; }
        static string acceptLanguage;

        public bool isLoginOut;
        /// <summary>Raised after every sign-in attempt; User.Token tells whether it succeeded.</summary>
        public event Action LoginCompleted;
        public event Action<User> UpdateUserInfoEvent;
        /// <summary>Order/account state codes; 401: the session is no longer valid.</summary>
        public event Action<int> UserOrderStateEvent;
        /// <summary>For accounts that ask a second factor; local accounts never do.</summary>
        public event Action<string, string> TwoFactorEvent;
        Action<UMSStatusCode, ThirdAccountInfo> thirdLoginResult;

        static UMSCenter()
        {
            var s = Load();
            var a = Find(s, s.Session);
            if (a != null) SetUser(a, s.Session);
        }

        static Store Load()
        {
            var path = ConfigPath("UMSAccounts.json");
            return (File.Exists(path) ? calriVioJsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : null) ?? new Store();
        }

        static void Save(Store s) => File.WriteAllText(ConfigPath("UMSAccounts.json"), calriVioJsonConvert.SerializeObject(s));
        static Account Find(Store s, string token) => string.IsNullOrEmpty(token) ? null : s.Accounts.FirstOrDefault(a => a.Tokens.Contains(token));
        static Account ByEmail(Store s, string email) => s.Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        static string Hash(string password, string salt) => Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));
        static string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        static bool Fail(string code, string message, string key = null)
        {
            LastErrorCode = code;
            LastErrors = message;
            LastErrorKey = key;
            Trace.TraceWarning($"UMS: {code} {message}");
            return false;
        }

        static void SetUser(Account a, string token)
        {
            if (User.Token != token) User = new User();
            User.Token = token;
            User.UserType = a.Type;
            User.UserInfo = new UserInfo { uname = a.Name, email = a.Email };
            CloudInfo = new CloudData { total = a.CloudTotal, used = a.CloudUsed(), available = Math.Max(0, a.CloudTotal - a.CloudUsed()) };
            PointsInfo = new PointsData { total = a.Points, used = a.PointsUsed, remain = a.Points - a.PointsUsed };
        }

        static void ClearUser()
        {
            User = new User();
            CloudInfo = new CloudData();
            PointsInfo = new PointsData();
        }

        public static void ServerAcceptLanguage(string language) => acceptLanguage = language;
        public static string GetUserToken2() => string.IsNullOrEmpty(User.Token) ? "" : "&token=" + User.Token;
        public bool IsVerion1VipUser() => UserType == UserType.Version1Vip;

        public bool Login(string email, string password, bool autoLogin, string authCode = null)
        {
            bool ok = SignIn(email, password, autoLogin);
            LoginCompleted?.Invoke();
            return ok;
        }

        bool SignIn(string email, string password, bool keep)
        {
            string token = NewKey();
            lock (Gate)
            {
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                    return Fail("BadRequest", "Please enter your email and password.");
                var s = Load();
                var a = ByEmail(s, email);
                if (a == null) return Fail("NotFound", "This email is not registered.", "email");
                if (a.Hash != Hash(password, a.Salt)) return Fail("Unauthorized", "Incorrect email or password.", "password");
                a.Tokens.Add(token);
                s.Session = keep ? token : null;
                Save(s);
                SetUser(a, token);
            }
            // The status file AllazoWinBar watches: the program's other processes take this login over.
            try
            {
                File.WriteAllLines(ConfigPath("{10D2AEE8-22D1-4332-87AD-A11B549F78E3}.dat"),
                    new[] { AESManage.AESEncrypt(DateTime.Now.Ticks.ToString(), false), Environment.ProcessId.ToString(), token });
            }
            catch (IOException ex) { Trace.TraceWarning("UMS: " + ex.Message); }
            UpdateUserInfoEvent?.Invoke(User);
            return true;
        }

        /// <summary>Signs in again with a token this service issued (auto-login).</summary>
        public bool LoginIn(string token)
        {
            bool ok = Apply(token);
            LoginCompleted?.Invoke();
            return ok;
        }

        public bool ReLoadData(string token) => Apply(token);
        public bool ReCheckAccount(string token) => Apply(token);
        public Task RefreshUserInfo() => Task.Run(() => Apply(User.Token));

        /// <summary>Loads the account a token belongs to; a token no longer valid ends the session.</summary>
        bool Apply(string token)
        {
            Account a;
            lock (Gate)
            {
                var s = Load();
                a = Find(s, token);
                if (a != null) SetUser(a, token);
                else if (!string.IsNullOrEmpty(token))
                {
                    if (s.Session == token)
                    {
                        s.Session = null;
                        Save(s);
                    }
                    ClearUser();
                }
            }
            if (a != null)
            {
                UpdateUserInfoEvent?.Invoke(User);
                return true;
            }
            if (string.IsNullOrEmpty(token)) return Fail("Unauthorized", "Please sign in.");
            Fail("Unauthorized", "Your session has expired. Please sign in again.");
            UserOrderStateEvent?.Invoke(401);
            return false;
        }

        public void LoginOut()
        {
            lock (Gate)
            {
                var s = Load();
                var token = User.Token;
                Find(s, token)?.Tokens.Remove(token);
                if (s.Session == token) s.Session = null;
                Save(s);
                ClearUser();
            }
            isLoginOut = true;
        }

        /// <summary>Creates a free account; with login, signs it in and keeps the login.</summary>
        public bool UMSRegister(string email, string password, string confirmPassword, string name, bool login)
        {
            lock (Gate)
            {
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(name))
                    return Fail("BadRequest", "Please enter your name, email and password.");
                if (password != confirmPassword) return Fail("BadRequest", "The passwords do not match.", "password");
                var s = Load();
                if (ByEmail(s, email) != null) return Fail("Conflict", "This email is already registered.", "email");
                var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
                s.Accounts.Add(new Account { Email = email.Trim(), Name = name.Trim(), Salt = salt, Hash = Hash(password, salt) });
                Save(s);
            }
            IsNewUser_2606 = true;
            return !login || Login(email, password, true);
        }

        /// <summary>Sends a 6-digit reset code, valid 30 minutes. No mail service here: the code goes to the trace log.</summary>
        public static bool ResetPwdBySendEmail(string email)
        {
            lock (Gate)
            {
                var s = Load();
                var a = ByEmail(s, email);
                if (a == null) return Fail("NotFound", "This email is not registered.", "email");
                a.ResetCode = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                a.ResetUntil = DateTime.UtcNow.AddMinutes(30);
                Save(s);
                Trace.TraceInformation($"UMS: password reset code for {a.Email}: {a.ResetCode}");
                return true;
            }
        }

        public static bool ResetPwd(string email, string code, string password, string confirmPassword)
        {
            lock (Gate)
            {
                var s = Load();
                var a = ByEmail(s, email);
                if (a == null) return Fail("NotFound", "This email is not registered.", "email");
                if (string.IsNullOrEmpty(code) || code != a.ResetCode || DateTime.UtcNow > a.ResetUntil)
                    return Fail("BadRequest", "The verification code is wrong or has expired.", "code");
                if (string.IsNullOrEmpty(password) || password != confirmPassword) return Fail("BadRequest", "The passwords do not match.", "password");
                a.Hash = Hash(password, a.Salt);
                a.ResetCode = null;
                Save(s);
                return true;
            }
        }

        const string NoGoogle = "Google sign-in is not available; please sign in with your email.";

        public void InitThirdLogin(Action<UMSStatusCode, ThirdAccountInfo> result, Action loading) => thirdLoginResult = result;

        public static string googleAuth()
        {
            Fail("ServiceUnavailable", NoGoogle);
            return null;
        }

        public static bool googleLogin(string code)
        {
            Fail("ServiceUnavailable", NoGoogle);
            Instance.thirdLoginResult?.Invoke(UMSStatusCode.Failed, null);
            return false;
        }

        /// <summary>Refused like a licence server that knows no code: every code is invalid (1007).</summary>
        public static ActivityResponse ActivateCode(string code)
        {
            Fail("1007", "This activation code is invalid.");
            return new ActivityResponse { Code = 1007, Message = LastErrors };
        }

        public static PrivilegeData GetPrivilegeData(string token)
        {
            lock (Gate)
            {
                var a = Find(Load(), token);
                if (a == null)
                {
                    Fail("Unauthorized", "Please sign in.");
                    return null;
                }
                return new PrivilegeData
                {
                    UserPrivilege = new UserPrivilege(),
                    CloudDetail = new CloudDetail { Used = a.CloudUsed(), Total = a.CloudTotal },
                    PointsDetail = new IntelligencePoints { Used = a.PointsUsed, Total = a.Points },
                };
            }
        }

        /// <summary>The signed-in account's orders: nothing is ever bought through this stand-in.</summary>
        public static List<OrderServiceInfo> GetOrderList() => WithAccount(a => new List<OrderServiceInfo>());

        /// <summary>Test hook, visible to the tests only: gives an account a user type, cloud space (MB) and AI
        /// credits, as a purchase would, held in memory for this run.</summary>
        internal static void SetAccountPlan(string email, UserType type, long cloudMB, long points)
        {
            lock (Gate)
            {
                var s = Load();
                var a = ByEmail(s, email) ?? throw new ArgumentException("No such account: " + email);
                plans[a.Email] = (type, cloudMB, points, a.PointsUsed);
                if (a.Tokens.Contains(User.Token ?? "")) SetUser(a, User.Token);
            }
        }

        /// <summary>Runs f on the signed-in account and saves it; null (with LastErrors) when nobody is signed in.</summary>
        static T WithAccount<T>(Func<Account, T> f) where T : class
        {
            lock (Gate)
            {
                var s = Load();
                var a = Find(s, User.Token);
                if (a == null)
                {
                    Fail("Unauthorized", "Please sign in.");
                    return null;
                }
                var r = f(a);
                Save(s);
                SetUser(a, User.Token);
                return r;
            }
        }
    }
}
