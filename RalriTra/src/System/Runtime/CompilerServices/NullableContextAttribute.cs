/*
 * An internal attribute holding one nullability flag byte, applied at most once per class,
 * delegate, interface, method or struct, and not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte value) => Flag = value;
    }
}
