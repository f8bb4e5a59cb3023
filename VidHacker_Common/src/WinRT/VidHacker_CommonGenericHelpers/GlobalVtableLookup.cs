/*
 * Registers two lookups that the WinRT interop layer calls with a managed type. They tell it which
 * COM interfaces and which runtime class name to expose for objects of that type. Both methods
 * test the same four groups in the same order: six command types, two IEventSubscription
 * collections, Stream and TextBlock. Any other type gets null from both. Keep the methods in step:
 * a type given entries in one needs the matching class name in the other.
 */
namespace WinRT.VidHacker_CommonGenericHelpers
{
    static file class GlobalVtableLookup
    {
        /// <summary>
        /// ModuleInitializer runs this once, before other code in the assembly is used, so both
        /// lookups are registered before any object is handed to native code.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeGlobalVtableLookup()
        {
            global::WinRT.ComWrappersSupport.RegisterTypeComInterfaceEntriesLookup(LookupVtableEntries);
            global::WinRT.ComWrappersSupport.RegisterTypeRuntimeClassNameLookup(LookupRuntimeClassName);
        }

        static global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] LookupVtableEntries(global::System.Type type)
        {
            // Every command type, whatever its type argument, is exposed through ICommand alone.
            if (type == typeof(global::Project.Structure.SModel.RelayCommand) || type == typeof(global::Module.AnyQuestionnaire.Bindable.RelayCommand<global::System.Windows.RoutedEventArgs>) || type == typeof(global::Prism.Commands.DelegateCommand<global::System.Windows.Controls.TextBlock>) || type == typeof(global::Project.Structure.SModel.RelayCommand<global::System.String>) || type == typeof(global::Project.Structure.SModel.RelayCommand<global::System.Object>) || type == typeof(global::Module.AnyQuestionnaire.Bindable.RelayCommand<global::System.ComponentModel.CancelEventArgs>) )
            {
                return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1]
                {
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                    {
                        IID = global::ABI.System.Windows.Input.ICommandMethods.IID,
                        Vtable = global::ABI.System.Windows.Input.ICommandMethods.AbiToProjectionVftablePtr
                    },
                };
            }

            if (type == typeof(global::System.Collections.ObjectModel.ReadOnlyCollection<global::VidHacker_Common.Utilities.Event.IEventSubscription>) || type == typeof(global::System.Collections.Generic.List<global::VidHacker_Common.Utilities.Event.IEventSubscription>) )
            {
                // List types get two entries, IList and IEnumerable, and the array size must equal
                // the number of initializers.
                return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[2]
                {
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                    {
                        IID = global::ABI.System.Collections.IListMethods.IID,
                        Vtable = global::ABI.System.Collections.IListMethods.AbiToProjectionVftablePtr
                    },
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                    {
                        IID = global::ABI.System.Collections.IEnumerableMethods.IID,
                        Vtable = global::ABI.System.Collections.IEnumerableMethods.AbiToProjectionVftablePtr
                    },
                };
            }

            // Matching is by exact type, so a subclass such as FileStream falls through to null.
            if (type == typeof(global::System.IO.Stream))
            {
                return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1]
                {
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                    {
                        IID = global::ABI.System.IDisposableMethods.IID,
                        Vtable = global::ABI.System.IDisposableMethods.AbiToProjectionVftablePtr
                    },
                };
            }

            if (type == typeof(global::System.Windows.Controls.TextBlock))
            {
                return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1]
                {
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                    {
                        IID = global::ABI.System.IServiceProviderMethods.IID,
                        Vtable = global::ABI.System.IServiceProviderMethods.AbiToProjectionVftablePtr
                    },
                };
            }


            // Null means this lookup supplies no entries for the type.
            return null;
        }

        static string LookupRuntimeClassName(global::System.Type type)
        {
            // The string and object type arguments here are the same types as System.String and
            // System.Object in LookupVtableEntries, so the two lists match.
            if (type == typeof(global::Project.Structure.SModel.RelayCommand) || type == typeof(global::Module.AnyQuestionnaire.Bindable.RelayCommand<global::System.Windows.RoutedEventArgs>) || type == typeof(global::Prism.Commands.DelegateCommand<global::System.Windows.Controls.TextBlock>) || type == typeof(global::Project.Structure.SModel.RelayCommand<string>) || type == typeof(global::Project.Structure.SModel.RelayCommand<object>) || type == typeof(global::Module.AnyQuestionnaire.Bindable.RelayCommand<global::System.ComponentModel.CancelEventArgs>))
            {
                // Each name pairs with the interface given for the same type in
                // LookupVtableEntries: ICommand here, IBindableVector for the IList entry,
                // IClosable for IDisposable, and IXamlServiceProvider for IServiceProvider.
                return "Microsoft.UI.Xaml.Input.ICommand";
            }

            if (type == typeof(global::System.Collections.ObjectModel.ReadOnlyCollection<global::VidHacker_Common.Utilities.Event.IEventSubscription>) || type == typeof(global::System.Collections.Generic.List<global::VidHacker_Common.Utilities.Event.IEventSubscription>))
            {
                return "Microsoft.UI.Xaml.Interop.IBindableVector";
            }

            if (type == typeof(global::System.IO.Stream))
            {
                return "Windows.Foundation.IClosable";
            }

            if (type == typeof(global::System.Windows.Controls.TextBlock))
            {
                return "Microsoft.UI.Xaml.IXamlServiceProvider";
            }


            return null;
        }
    }
}
