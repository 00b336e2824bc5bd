// Stands in for the Android API's package manifest: the activities, services and receivers of the
// app are the subclasses of Activity, Service and BroadcastReceiver in the loaded assemblies, named
// by their attribute's Name or their full type name, with the [IntentFilter]s they declare.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Content
{
    internal static class Components
    {
        static readonly ConcurrentDictionary<Assembly, Type[]> componentTypes = new ConcurrentDictionary<Assembly, Type[]>();

        public static string NameOf(Type type)
        {
            var name = type.GetCustomAttribute<BroadcastReceiverAttribute>()?.Name;
            return string.IsNullOrEmpty(name) ? type.FullName : name;
        }

        public static Type FindType(string className, Type baseType)
        {
            return AllTypes().FirstOrDefault(type => baseType.IsAssignableFrom(type) && NameOf(type) == className);
        }

        /// <summary>
        /// The declared receivers an intent reaches: the one its component names, or, when it is
        /// meant for no other package, every enabled one with a filter for its action.
        /// </summary>
        public static IEnumerable<(Type Type, int Priority)> ManifestReceivers(Intent intent)
        {
            var ownPackage = global::Stubs.Android.Phone.PackageName;
            foreach (var type in AllTypes().Where(type => typeof(BroadcastReceiver).IsAssignableFrom(type)))
            {
                var declaration = type.GetCustomAttribute<BroadcastReceiverAttribute>();
                if (declaration == null || !declaration.Enabled)
                {
                    continue;
                }

                var filters = type.GetCustomAttributes<global::Android.App.IntentFilterAttribute>().ToList();
                if (intent.Component != null)
                {
                    if (intent.Component.PackageName == ownPackage && intent.Component.ClassName == NameOf(type))
                    {
                        yield return (type, filters.Select(filter => filter.Priority).DefaultIfEmpty(0).Max());
                    }
                }
                else if (intent.Package == null || intent.Package == ownPackage)
                {
                    var filter = filters.FirstOrDefault(candidate => candidate.Actions.Contains(intent.Action));
                    if (filter != null)
                    {
                        yield return (type, filter.Priority);
                    }
                }
            }
        }

        /// <summary>
        /// The service an explicit intent names; a service intent must be explicit, as on Android 5
        /// and later.
        /// </summary>
        public static Type ServiceFor(Intent intent)
        {
            if (intent.Component == null)
            {
                throw new ArgumentException("Service Intent must be explicit: " + intent);
            }
            return intent.Component.PackageName == global::Stubs.Android.Phone.PackageName
                ? FindType(intent.Component.ClassName, typeof(global::Android.App.Service))
                : null;
        }

        static IEnumerable<Type> AllTypes()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                foreach (var type in componentTypes.GetOrAdd(assembly, ComponentTypesOf))
                {
                    yield return type;
                }
            }
        }

        static Type[] ComponentTypesOf(Assembly assembly)
        {
            var self = typeof(Components).Assembly;
            if (assembly != self && !assembly.GetReferencedAssemblies().Any(name => name.Name == self.GetName().Name))
            {
                return Type.EmptyTypes;
            }

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(type => type != null).ToArray();
            }

            return types.Where(type => type.IsClass && !type.IsAbstract
                && (typeof(global::Android.App.Activity).IsAssignableFrom(type)
                    || typeof(global::Android.App.Service).IsAssignableFrom(type)
                    || typeof(BroadcastReceiver).IsAssignableFrom(type))).ToArray();
        }
    }
}
