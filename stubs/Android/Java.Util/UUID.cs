// Stands in for the Android API (Mono.Android): Java.Util.UUID and Java.Util.Arrays as the app
// calls them, with Java's text forms (lower-case UUIDs, signed bytes).
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name)
        {
            // Only a string that Guid.TryParse accepts gets through, so short groups such as
            // "1-2-3-4-5" throw here, though Java accepts them.
            if (name.Split('-').Length != 5 || !Guid.TryParse(name, out var guid))
            {
                throw new ArgumentException("Invalid UUID string: " + name);
            }
            return new UUID(guid);
        }

        /// <summary>
        /// A type 3 (name based, MD5) UUID of the bytes.
        /// </summary>
        public static UUID NameUUIDFromBytes(byte[] name)
        {
            byte[] md5;
            using (var hash = MD5.Create())
            {
                md5 = hash.ComputeHash(name);
            }
            md5[6] = (byte)((md5[6] & 0x0f) | 0x30);
            md5[8] = (byte)((md5[8] & 0x3f) | 0x80);
            var hex = string.Concat(md5.Select(b => b.ToString("x2")));
            return new UUID(Guid.Parse(hex));
        }

        internal static UUID FromGuid(Guid guid)
        {
            return new UUID(guid);
        }

        internal Guid ToGuid()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other.value == value;
        }

        public override int GetHashCode()
        {
            // Guid's hash code, not the one Java specifies from the UUID's two halves, so the
            // numbers differ from a phone's.
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString("D");
        }
    }

    public static class Arrays
    {
        public static bool Equals(byte[] a, byte[] a2)
        {
            if (a == null || a2 == null)
            {
                return a == a2;
            }
            return a.SequenceEqual(a2);
        }

        public static string ToString(byte[] a)
        {
            if (a == null)
            {
                return "null";
            }
            return "[" + string.Join(", ", a.Select(b => ((sbyte)b).ToString())) + "]";
        }
    }
}
