// Stands in for the Android API (Mono.Android): Android.Content.Intent with its extras, flags,
// package and component, and ComponentName.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Intent holds its action, data, type, flags, package, component and a Bundle of extras, and
    /// passes copies of that Bundle out. Activity lookup and the component names of explicit
    /// intents come from the types found in the loaded assemblies.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        FromBackground = 0x4,
        ReorderToFront = 0x20000,
        NewTask = 0x10000000,
        ReceiverForeground = 0x10000000,
        SingleTop = 0x20000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";

        Bundle extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, global::Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext.PackageName, Components.NameOf(type));
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Package = o.Package;
            Component = o.Component;
            extras = new Bundle(o.extras);
        }

        public string Action { get; set; }

        /// <summary>
        /// Only the constructors set Data. Setting Type leaves Data as it is, unlike Android's
        /// setType, which clears the data.
        /// </summary>
        public global::Android.Net.Uri Data { get; private set; }

        /// <summary>
        /// The MIME type of the data.
        /// </summary>
        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; private set; }

        public ComponentName Component { get; private set; }

        /// <summary>
        /// The extras; null when the intent has none, as on Android.
        /// </summary>
        public Bundle Extras => extras.IsEmpty ? null : new Bundle(extras);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, Bundle value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutIntegerArrayListExtra(string name, IList<Java.Lang.Integer> value)
        {
            extras.Put(name, value?.ToList());
            return this;
        }

        /// <summary>
        /// A typed extra the system puts (a device, a short RSSI).
        /// </summary>
        internal Intent PutSystemExtra(string name, object value)
        {
            extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.Get(name) as string;
        }

        public string[] GetStringArrayExtra(string name)
        {
            return extras.Get(name) as string[];
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.Get(name) is int value ? value : defaultValue;
        }

        public short GetShortExtra(string name, short defaultValue)
        {
            return extras.Get(name) is short value ? value : defaultValue;
        }

        public Bundle GetBundleExtra(string name)
        {
            return extras.Get(name) as Bundle;
        }

        public IList<Java.Lang.Integer> GetIntegerArrayListExtra(string name)
        {
            return extras.Get(name) as IList<Java.Lang.Integer>;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return extras.Get(name) as Java.Lang.Object;
        }

        /// <summary>
        /// The activity that would handle this intent; null when nothing on this phone handles it.
        /// </summary>
        public ComponentName ResolveActivity(global::Android.Content.PM.PackageManager pm)
        {
            // An explicit intent resolves when a loaded activity type carries its class name,
            // whatever package the component names. An implicit one resolves only for a system
            // action, to a component built from package "android" and the action. Android instead
            // matches the intent filters of the installed apps.
            if (Component != null)
            {
                return Components.FindType(Component.ClassName, typeof(global::Android.App.Activity)) != null ? Component : null;
            }
            return global::Android.App.Activity.IsSystemActivity(Action) ? new ComponentName("android", Action) : null;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (Type != null)
            {
                parts.Add("typ=" + Type);
            }
            if (Flags != 0)
            {
                parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            }
            if (Package != null)
            {
                parts.Add("pkg=" + Package);
            }
            if (Component != null)
            {
                parts.Add("cmp=" + Component.FlattenToShortString());
            }
            if (!extras.IsEmpty)
            {
                parts.Add("(has extras)");
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>
        /// This always writes the full class name; Android shortens a class name that starts with
        /// the package name to a leading dot.
        /// </summary>
        internal string FlattenToShortString()
        {
            return PackageName + "/" + ClassName;
        }

        public override bool Equals(object obj)
        {
            return obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;
        }

        public override int GetHashCode()
        {
            return (PackageName + "/" + ClassName).GetHashCode();
        }

        public override string ToString()
        {
            return "ComponentInfo{" + FlattenToShortString() + "}";
        }
    }
}
