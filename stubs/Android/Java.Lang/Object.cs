// Stands in for the Android API (Mono.Android): Java.Lang.Object, the base of the Java-bound types.
namespace Java.Lang
{
    public class Object : global::System.IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }
    }
}
