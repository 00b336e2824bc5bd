/*
 * An internal attribute that carries a byte array of nullability flags. The single-byte
 * constructor wraps its value in a one-element array, so both constructors fill NullableFlags the
 * same way.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte value) => NullableFlags = new byte[] { value };

        public NullableAttribute(byte[] value) => NullableFlags = value;
    }
}
