using Android.Webkit;


namespace RalriTra.Device
{
    class ClearCookies : SharedCore.Device.IClearCookies
    {
        public void Clear()
        {
            CookieManager cookieManager = CookieManager.Instance;
            if (cookieManager != null)
            {
                // Session cookies are removed before all cookies are removed, which together
                // clears every WebView cookie.
                cookieManager.RemoveSessionCookie();
                cookieManager.RemoveAllCookie();
            }
        }
    }
}
