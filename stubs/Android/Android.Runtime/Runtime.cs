// Stands in for the Android API (Mono.Android): Android.Runtime.ResourceIdManager, which gives the
// Resource designer classes of the libraries the app's resource ids (field by field, by name), and
// the [GeneratedEnum] marker.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        [ThreadStatic]
        static bool updating;

        public static void UpdateIdValues()
        {
            // Setting a library's field runs its class's static constructor, which calls back here.
            if (updating)
            {
                return;
            }

            updating = true;
            try
            {
                var applicationKinds = ResourceIdManagerTypes.ResourceKinds(true).ToList();
                foreach (var libraryKind in ResourceIdManagerTypes.ResourceKinds(false))
                {
                    foreach (var applicationKind in applicationKinds.Where(kind => kind.Name == libraryKind.Name))
                    {
                        foreach (var field in libraryKind.GetFields(BindingFlags.Public | BindingFlags.Static)
                            .Where(field => field.FieldType == typeof(int) && !field.IsLiteral && !field.IsInitOnly))
                        {
                            var id = applicationKind.GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
                            if (id != null && id.IsLiteral)
                            {
                                field.SetValue(null, id.GetValue(null));
                            }
                        }
                    }
                }
            }
            finally
            {
                updating = false;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
