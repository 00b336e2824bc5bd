/*
 * Registered as the Xamarin.Forms dependency for IClearCookies. Clear removes session cookies and
 * then all WebView cookies, and does nothing when no CookieManager instance exists.
 */
using Android.Webkit;

[assembly: Xamarin.Forms.Dependency(typeof(RalriTra.Device.ClearCookies))]

namespace RalriTra.Device
{
    class ClearCookies : SharedCore.Device.IClearCookies
    {
        public void Clear()
        {
            CookieManager cookieManager = CookieManager.Instance;
            if (cookieManager != null)
            {
                cookieManager.RemoveSessionCookie();
                cookieManager.RemoveAllCookie();
            }
        }
    }
}
