/*
 * Declares two internal nullable-annotation attributes in System.Runtime.CompilerServices. One
 * keeps an array of flag bytes and the other a single flag byte. Warnings are disabled for the
 * rest of the file.
 */
using System.Diagnostics.CodeAnalysis;

#pragma warning disable

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Event |
    AttributeTargets.Field |
    AttributeTargets.GenericParameter |
    AttributeTargets.Parameter |
    AttributeTargets.Property |
    AttributeTargets.ReturnValue,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so both constructors fill NullableFlags
        /// the same way.
        /// </summary>
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }
        /// <summary>
        /// Stores the given array reference as is, so later changes to that array show through
        /// NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }

    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Delegate |
    AttributeTargets.Interface |
    AttributeTargets.Method |
    AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Stores the one context flag byte in Flag.
        /// </summary>
        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }
}
