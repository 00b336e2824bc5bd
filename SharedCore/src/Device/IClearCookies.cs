/*
 * Platform hook that clears stored cookies in a single call.
 */
namespace SharedCore.Device
{
    public interface IClearCookies
    {
        void Clear();
    }
}
