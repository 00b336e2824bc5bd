// Stands in for the Android API (Mono.Android): Android.Webkit.CookieManager, the cookie store of
// the app's web views (there is no web view here, so it only ever holds what nobody set).
using System;
using System.Linq;
using System.Net;

namespace Android.Webkit
{
    public sealed class CookieManager : Java.Lang.Object
    {
        static readonly CookieManager manager = new CookieManager();

        CookieContainer cookies = new CookieContainer();

        CookieManager()
        {
        }

        public static CookieManager Instance => manager;

        /// <summary>
        /// Removes the cookies that end with the session (no expiry).
        /// </summary>
        public void RemoveSessionCookie()
        {
            lock (this)
            {
                foreach (var cookie in cookies.GetAllCookies().Where(cookie => cookie.Expires == DateTime.MinValue))
                {
                    cookie.Expired = true;
                }
            }
        }

        public void RemoveAllCookie()
        {
            lock (this)
            {
                cookies = new CookieContainer();
            }
        }
    }
}
