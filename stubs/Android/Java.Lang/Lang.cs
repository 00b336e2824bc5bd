// Stands in for the Android API (Mono.Android): Java.Lang.Integer, JavaSystem, Runtime and
// StringBuffer as the app calls them; the runtime's memory figures are those of this process.
using System.Text;

namespace Java.Lang
{
    public sealed class Integer : Object
    {
        readonly int value;

        Integer(int value)
        {
            this.value = value;
        }

        public static Integer ValueOf(int i)
        {
            return new Integer(i);
        }

        public int IntValue()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is Integer other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class JavaSystem
    {
        /// <summary>
        /// Ends the app's process: raises Stubs.Android.Phone.Exited and throws
        /// Stubs.Android.ProcessExitException, so that nothing after the call runs.
        /// </summary>
        public static void Exit(int status)
        {
            global::Stubs.Android.Phone.Exit(status);
        }
    }

    public sealed class Runtime : Object
    {
        static readonly Runtime current = new Runtime();

        Runtime()
        {
        }

        public static Runtime GetRuntime()
        {
            return current;
        }

        /// <summary>
        /// The managed heap's present size (the memory the runtime has committed for it).
        /// </summary>
        public long TotalMemory()
        {
            return global::System.Math.Max(global::System.GC.GetGCMemoryInfo().TotalCommittedBytes, global::System.GC.GetTotalMemory(false));
        }

        public long FreeMemory()
        {
            return TotalMemory() - global::System.GC.GetTotalMemory(false);
        }

        public long MaxMemory()
        {
            return global::System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        }
    }

    public sealed class StringBuffer : Object
    {
        readonly StringBuilder builder = new StringBuilder();

        public StringBuffer Append(string str)
        {
            lock (builder)
            {
                builder.Append(str ?? "null");
            }
            return this;
        }

        public override string ToString()
        {
            lock (builder)
            {
                return builder.ToString();
            }
        }
    }
}
