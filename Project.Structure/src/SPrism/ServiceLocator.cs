/*
 * Forwards lookups to CommonServiceLocator's current locator. The ServiceType overload uses the
 * enum's name as the key. SetProvider must run before any lookup, because every lookup goes
 * through ServiceLocator.Current.
 */
using CommonServiceLocator;

namespace Project.Structure.SPrism
{
    public class ServiceLocator
    {
        public static TService GetInstance<TService>() { return CommonServiceLocator.ServiceLocator.Current.GetInstance<TService>(); }

        public static TType GetInstance<TType>(string key)
        {
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<TType>(key);
        }

        public static TService GetInstance<TService>(ServiceType key) { return CommonServiceLocator.ServiceLocator.Current.GetInstance<TService>(key.ToString()); }

        public static void SetProvider(ServiceLocatorProvider value) { CommonServiceLocator.ServiceLocator.SetLocatorProvider(value); }
    }
}
