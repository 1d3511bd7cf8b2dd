using System.Runtime.InteropServices;
using System.Text;

namespace CFDlib
{
    /// <summary>Reads the cookies the embedded browser holds for the SAT portal.</summary>
    public static class XMLSATHandler
    {
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, System.IntPtr reserved);

        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        /// <summary>All cookies for url, HttpOnly included; empty when there are none or wininet is not available.</summary>
        public static string getCookie(string url)
        {
            try
            {
                int size = 0;
                if (!InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, System.IntPtr.Zero) || size <= 0) return string.Empty;
                var data = new StringBuilder(size);
                return InternetGetCookieEx(url, null, data, ref size, INTERNET_COOKIE_HTTPONLY, System.IntPtr.Zero) ? data.ToString() : string.Empty;
            }
            catch (System.DllNotFoundException) { return string.Empty; }
            catch (System.EntryPointNotFoundException) { return string.Empty; }
        }
    }
}
