// Stands in for the Android API (Mono.Android): Android.Annotation.TargetApiAttribute, a marker.
using System;

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}
