/*
 * Manages Windows Firewall rules for an executable through the HNetCfg COM objects, naming each
 * rule after the file name without its extension, so "C:\apps\Foo.exe" gives the rule name "Foo".
 * Each rule method builds a fresh policy object and works on its Rules collection. AddRule
 * registers an inbound and an outbound allow rule. IsRuleAvailable looks for a matching rule and
 * forces it to allow, and RemoveRule deletes rules by name. All three log failures as trace
 * warnings instead of throwing.
 */
using System.Linq;
using NetFwTypeLib;

namespace Utilities
{
    public class FirewallTool
    {
        private FirewallTool() { }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer one from each creating an
        /// instance.
        /// </summary>
        public static FirewallTool Instance
        {
            get
            {
                if( _instance == null)
                {
                    lock(_lockInit)
                    {
                        if( _instance == null)
                        {
                            _instance = new FirewallTool();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns true only if a rule with that name has an ApplicationName equal to exePath,
        /// ignoring case, and each such rule is also enabled and switched from block to allow.
        /// Returns false when no name matches, when only the paths differ, or when anything throws.
        /// </summary>
        public bool IsRuleAvailable(string exePath)
        {
            try
            {
                var ruleName = System.IO.Path.GetFileNameWithoutExtension(exePath);
                Type objPolicy = Type.GetTypeFromProgID(FwPolicy);
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(objPolicy);
                // This yields every rule that has exactly that name, such as the inbound and
                // outbound pair from AddRule; a null result means there are none.
                var rules = fwPolicy2.Rules.OfType<INetFwRule>().GroupBy(p => p.Name).FirstOrDefault(g => g.Key == ruleName);
                if (null == rules)
                {
                    return false;
                }

                var isExist = false;
                foreach (INetFwRule rule in rules)
                {
                    if (rule.ApplicationName.Equals(exePath, StringComparison.OrdinalIgnoreCase))
                    {
                        isExist = true;
                        if (!rule.Enabled)
                        {
                            rule.Enabled = true;
                        }
                        if(rule.Action == NET_FW_ACTION_.NET_FW_ACTION_BLOCK)
                        {
                            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        }
                    }
                }
                return isExist;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning($"check firewall rule of <{exePath}> exception: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Adds the inbound rule before the outbound one, so if the second Add throws, the first
        /// rule stays and false is returned.
        /// </summary>
        public bool AddRule(string exePath)
        {
            try
            {
                var ruleName = System.IO.Path.GetFileNameWithoutExtension(exePath);
                Type tFwPolicy = Type.GetTypeFromProgID(FwPolicy);
                INetFwPolicy2 firewall = (INetFwPolicy2)Activator.CreateInstance(tFwPolicy);
                firewall.Rules.Add(this.CreateRule(ruleName, exePath, true));
                firewall.Rules.Add(this.CreateRule(ruleName, exePath, false));
                return true;
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning($"add firewall rule of <{exePath}> exception: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// New rules are always enabled and allowing; isInRule picks inbound when true and outbound
        /// when false.
        /// </summary>
        private INetFwRule CreateRule(string ruleName, string appFullPath, bool isInRule)
        {
            Type tFWRule = Type.GetTypeFromProgID(FwRule);
            INetFwRule rule = (INetFwRule)Activator.CreateInstance(tFWRule);
            rule.Name = ruleName; //标识名

            rule.ApplicationName = appFullPath; //规则针对的应用程序
            rule.Direction = isInRule? NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN : NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT; //方向

            rule.Enabled = true; //启用规则
            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW; //允许
            return rule;
        }

        public void RemoveRule(string exePath)
        {
            try
            {
                var ruleName = System.IO.Path.GetFileNameWithoutExtension(exePath);
                Type tFWPolicy = Type.GetTypeFromProgID(FwPolicy);
                INetFwPolicy2 firewall = (INetFwPolicy2)Activator.CreateInstance(tFWPolicy);
                var rules = firewall.Rules.OfType<INetFwRule>().GroupBy(p => p.Name).FirstOrDefault(g => g.Key == ruleName);
                if (null == rules)
                {
                    return;
                }
                // Removal is by name only, so a "Foo" rule for another path is deleted too, unlike
                // IsRuleAvailable, which also checks the path.
                foreach (var rule in rules)
                {
                    firewall.Rules.Remove(rule.Name);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning($"add firewall rule of <{exePath}> exception: {ex.ToString()}");
                return;
            }
        }

        #region property
        private const string FwPolicy = "HNetCfg.FwPolicy2";
        private const string FwRule = "HNetCfg.FwRule";

        private static FirewallTool _instance;
        private static object _lockInit = new object();
        #endregion
    }
}
