using Microsoft.Win32;

namespace Utilities.RegistryOperation
{
    public enum RegDomain
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
    }

    /// <summary>
    /// One registry key: a sub key path under the root of a domain.
    /// </summary>
    public class Register
    {
        private readonly string _subKey;
        private readonly RegDomain _domain;

        public Register(string subKey, RegDomain domain)
        {
            _subKey = subKey;
            _domain = domain;
        }

        private RegistryKey Root => _domain switch
        {
            RegDomain.ClassesRoot => Registry.ClassesRoot,
            RegDomain.LocalMachine => Registry.LocalMachine,
            _ => Registry.CurrentUser,
        };

        public bool IsSubKeyExist()
        {
            using var key = Root.OpenSubKey(_subKey);
            return key != null;
        }

        /// <summary>
        /// The named value of the key, or null when the key or the value is missing.
        /// </summary>
        public object ReadRegeditKey(string name)
        {
            using var key = Root.OpenSubKey(_subKey);
            return key?.GetValue(name);
        }
    }
}
