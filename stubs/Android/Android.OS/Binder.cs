// Stands in for the Android API (Mono.Android): Android.OS.IBinder, Binder and ParcelUuid.
namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public override string ToString()
        {
            return Uuid.ToString();
        }
    }
}
