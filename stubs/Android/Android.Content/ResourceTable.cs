// Stands in for the Android API's resource table (res/ compiled into the app): a resource id names
// a resource by the fixed ids of values/public.xml, else by the fields of the Resource designer
// classes (the app's first, then its libraries'); the resource itself is read from
// Stubs.Android.Phone.ResourcesFolder: xml/<name>.xml, and the <string>s of values/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content
{
    internal static class ResourceTable
    {
        public static string GetString(int id)
        {
            if (!TryFind(id, out var type, out var name) || type != "string")
            {
                throw new InvalidOperationException($"String resource ID #0x{id:x} not found");
            }
            return FindString(name) ?? throw new InvalidOperationException($"String resource ID #0x{id:x} ({name}) has no value in values/*.xml");
        }

        /// <summary>
        /// The file of an xml resource, by id.
        /// </summary>
        public static string GetXmlPath(int id)
        {
            if (!TryFind(id, out var type, out var name) || type != "xml")
            {
                throw new FileNotFoundException($"Xml resource ID #0x{id:x} not found");
            }
            return GetXmlPath(name);
        }

        /// <summary>
        /// The file of an xml resource, by name (file names are matched without regard to case, as
        /// the resource compiler lower-cases them).
        /// </summary>
        public static string GetXmlPath(string name)
        {
            var folder = Path.Combine(global::Stubs.Android.Phone.ResourcesFolder, "xml");
            var path = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").FirstOrDefault(file => string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                : null;
            return path ?? throw new FileNotFoundException($"Xml resource {name} not found in {folder}");
        }

        /// <summary>
        /// A value of an xml attribute: literal, or a reference "@string/name".
        /// </summary>
        public static string ResolveValue(string value)
        {
            const string stringReference = "@string/";
            return value != null && value.StartsWith(stringReference, StringComparison.Ordinal)
                ? FindString(value.Substring(stringReference.Length))
                : value;
        }

        static string FindString(string name)
        {
            var folder = Path.Combine(global::Stubs.Android.Phone.ResourcesFolder, "values");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            return Directory.GetFiles(folder, "*.xml")
                .SelectMany(file => XDocument.Load(file).Root.Elements("string"))
                .FirstOrDefault(element => (string)element.Attribute("name") == name)?.Value;
        }

        static bool TryFind(int id, out string type, out string name)
        {
            var publicXml = Path.Combine(global::Stubs.Android.Phone.ResourcesFolder, "values", "public.xml");
            if (File.Exists(publicXml))
            {
                var entry = XDocument.Load(publicXml).Root.Elements("public")
                    .FirstOrDefault(element => ParseId((string)element.Attribute("id")) == id);
                if (entry != null)
                {
                    type = (string)entry.Attribute("type");
                    name = (string)entry.Attribute("name");
                    return true;
                }
            }

            // The app's designer holds constants, a library's static fields (set from the app's).
            foreach (var application in new[] { true, false })
            {
                foreach (var kind in ResourceIdManagerTypes.ResourceKinds(application))
                {
                    var field = kind.GetFields(BindingFlags.Public | BindingFlags.Static)
                        .FirstOrDefault(candidate => candidate.FieldType == typeof(int) && (int)candidate.GetValue(null) == id);
                    if (field != null)
                    {
                        type = kind.Name.ToLowerInvariant();
                        name = field.Name;
                        return true;
                    }
                }
            }

            type = null;
            name = null;
            return false;
        }

        static int? ParseId(string text)
        {
            if (text != null && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id))
            {
                return id;
            }
            return null;
        }
    }

    /// <summary>
    /// The Resource designer classes of the loaded assemblies: a top-level class named Resource
    /// whose nested classes (Xml, String, Drawable...) hold the ids. An application's designer
    /// holds constants; a library's, static fields.
    /// </summary>
    internal static class ResourceIdManagerTypes
    {
        public static IEnumerable<Type> ResourceKinds(bool application)
        {
            var self = typeof(ResourceIdManagerTypes).Assembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic && assembly.GetReferencedAssemblies().Any(name => name.Name == self)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(type => type != null).ToArray();
                }

                foreach (var resource in types.Where(type => type.Name == "Resource" && !type.IsNested))
                {
                    foreach (var kind in resource.GetNestedTypes(BindingFlags.Public))
                    {
                        var ids = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.FieldType == typeof(int)).ToList();
                        if (ids.Count > 0 && ids.All(field => field.IsLiteral) == application)
                        {
                            yield return kind;
                        }
                    }
                }
            }
        }
    }
}
