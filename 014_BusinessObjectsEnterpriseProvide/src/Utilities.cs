using System;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;

using System.Diagnostics.CodeAnalysis;

using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;

namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// The Utilities class contains a few stateless utility routines.
    /// </summary>
    internal sealed class Utilities
    {
        #region Constants

        public const char QUERY_STR_WILDCARD = '%';
        public const char QUERY_CHAR_WILDCARD = '_';
        public const char QUERY_IN_OPEN_SPECIFIER = '[';
        public const char QUERY_IN_CLOSE_SPECIFIER = ']';
        public const char QUERY_SINGLE_QUOTE = '\'';
        public const char QUERY_ASTERISK = '*';

        #endregion Constants

        /// <summary>
        /// Prevents a default instance of the Utilities class from being created.
        /// </summary>
        private Utilities() { }


        /// <summary>
        /// Returns null for null, empty or whitespace-only input, and otherwise the trimmed text.
        /// For example, "  a " gives "a".
        /// </summary>
        internal static string TrimToNull(string value)
        {
            if (value == null)
            {
                return null;
            }

            value = value.Trim();
            return (value == null || value.Length <= 0) ? null : value;
        }

        /// <summary>
        /// Escapes a value for a quoted query literal, and null gives an empty string. Single
        /// quotes are always doubled, so "a'b" gives "a''b". With isEncodingForLike, %, _, [ and ]
        /// are wrapped in brackets so they match literally, so "50%" gives "50[%]".
        /// isTranslatingAsterisk only has an effect together with isEncodingForLike.
        /// </summary>
        internal static string EscapeQueryString(string value, bool isEncodingForLike, bool isTranslatingAsterisk)
        {
            if (value == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; ++i)
            {
                char c = value[i];
                if (isEncodingForLike && (c == QUERY_STR_WILDCARD || c == QUERY_CHAR_WILDCARD ||
                    c == QUERY_IN_OPEN_SPECIFIER || c == QUERY_IN_CLOSE_SPECIFIER))
                {
                    // The bracket check runs first. A % produced from * below is appended
                    // directly, so it stays a wildcard and is never bracketed.
                    sb.Append(QUERY_IN_OPEN_SPECIFIER);
                    sb.Append(c);
                    sb.Append(QUERY_IN_CLOSE_SPECIFIER);
                    continue;
                }
                if (isEncodingForLike == true && isTranslatingAsterisk == true && c == QUERY_ASTERISK)
                {
                    sb.Append(QUERY_STR_WILDCARD);
                    continue;
                }
                
                if (c == QUERY_SINGLE_QUOTE)
                {
                sb.Append(QUERY_SINGLE_QUOTE);
                sb.Append(QUERY_SINGLE_QUOTE);
            }
                else
				{
                sb.Append(c);
            }
            }
            return sb.ToString();
        }


        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Web.HttpRequest")]
        internal static HttpRequest Request
        {
            get
            {
                // Returns null outside an HTTP request, as do Response and Session.
                if (HttpContext.Current == null)
                    return null;
                else
                    return HttpContext.Current.Request;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Web.HttpResponse")]
        internal static HttpResponse Response
        {
            get
            {
                if (HttpContext.Current == null)
                    return null;
                else
                    return HttpContext.Current.Response;
            }
        }

        /// <summary>
        /// Needs a current HTTP context, unlike Request and Response.
        /// </summary>
        internal static string UrlEncode(string value)
        {
            return HttpContext.Current.Server.UrlEncode(value);
        }

        internal static string UrlDecode(string value)
        {
            return HttpContext.Current.Server.UrlDecode(value);
        }

        /// <summary>
        /// expiry is a number of days from local now. Zero or a negative value leaves Expires as it
        /// is, so SetCookie with -1 gives a cookie without an explicit expiry.
        /// </summary>
        internal static void SetCookieExpiry(HttpCookie cookie, int expiry)
        {
            if (cookie == null || expiry <= 0)
                return;
            cookie.Expires = DateTime.Now.AddDays(expiry);
        }

        // Session
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Web.SessionState.HttpSessionState")]
        internal static HttpSessionState Session
        {
            get
            {
                if (HttpContext.Current == null)
                    return null;
                else
                    return HttpContext.Current.Session;
            }
        }

        internal static void SetCookie(string name, string value)
        {
            SetCookie(name, value, -1);
        }

        internal static void SetEncryptedCookie(string name, string value, int expiry)
        {
            // Key and IV are fixed, so the same name always encrypts to the same cookie name. That
            // is what lets GetEncryptedCookie and CleanEncryptedCookie find it again.
            Utilities.SetCookie(CryptoUtilities.EncryptTripleDES(name), CryptoUtilities.EncryptTripleDES(value), expiry);
        }

        internal static void SetCookie(string name, string value, int expiry)
            {
            // Setting a cookie will automatically create an entry in the response.
            // If we immediately get the next cookie, we need to remove the entry
            // in the response.  Otherwise, GetCookie will treat the empty string
            // like a valid cookie value.

            string safeName = Utilities.UrlEncode(name);
            // Base64 output contains '+', '/' and '=', and URL encoding keeps them intact in the
            // cookie.
            string safeValue = Utilities.UrlEncode(value);

            HttpCookie cookie = Utilities.Response.Cookies[safeName];
            if (cookie != null)
            {
                cookie.Value = safeValue;
                Utilities.SetCookieExpiry(cookie, expiry);

                // Remove the request cookie in case there are multiple
                // SetCookie calls before the next request (we will prefer
                // the request cookie).
                Utilities.Request.Cookies.Remove(safeName);
            }
            else
            {
                // Not present in the response yet, so the cookie is created and added to the
                // response.
                cookie = new HttpCookie(safeName, safeValue);
                Utilities.SetCookieExpiry(cookie, expiry);
                Utilities.Response.Cookies.Add(cookie);
            }
        }

        internal static void CleanCookie(string cookiename)
        {
            //Remove Cookie
            //Cookie will be looked at in the following order Response -> Request

            //The reason is that you may SetCookie and GetCookie within the same request
            //setting the cookie only adds it to the response, it is not automatically
            //placed in the request

            string safeCookieName = Utilities.UrlEncode(cookiename);
            // Only a cookie that came in with the request is expired. One set only in this
            // request's response is left as it is.
            HttpCookie cookie = Utilities.Request.Cookies[safeCookieName];

            //Remove 'cookie' from Request so Get will go to Response next time
            Utilities.Request.Cookies.Remove(safeCookieName);

            //Expire cookie (future-proof in case SetCookie tries to reuse this cookie)
            if (cookie != null)
            {
                // A past expiry makes the browser drop the cookie. The cleared value makes
                // GetCookie read it as absent for the rest of this request.
                cookie.Expires = DateTime.Now.AddDays(-10.0);
                cookie.Value = null;
                Utilities.Response.SetCookie(cookie);
            }
        }

        internal static void CleanEncryptedCookie(string cookiename)
        {
            Utilities.CleanCookie(CryptoUtilities.EncryptTripleDES(cookiename));
        }

        internal static string GetCookie(string name)
        {
            // attempt to get the cookie from the request and then the response

            string safeName = Utilities.UrlEncode(name);

            // first try the request
            HttpCookie cookie = Utilities.Request.Cookies[safeName];
            // An empty value counts as absent, so a cleared cookie falls through to the response
            // and finally to null.
            if (cookie != null && cookie.Value != null && cookie.Value.Length > 0)
            {
                return Utilities.UrlDecode(cookie.Value);
            }

            // cookie was not in the request; try the response
            cookie = Utilities.Response.Cookies[safeName];
            if
                (
                cookie != null &&
                cookie.Value != null &&
                cookie.Value.Length > 0
                )
            {
                return Utilities.UrlDecode(cookie.Value);
            }

            // cookie not found or value set to null (reset)
            return null;
        }

        internal static string GetEncryptedCookie(string name)
        {
            string encryptedValue = Utilities.GetCookie(CryptoUtilities.EncryptTripleDES(name));
            // A missing cookie gives null, which DecryptTripleDES passes back as null.
            return CryptoUtilities.DecryptTripleDES(encryptedValue);
        }

        /// <summary>
        /// Neutral names map to a specific culture. Unknown names, and null (ArgumentNullException
        /// is an ArgumentException), give null instead of throwing.
        /// </summary>
        public static CultureInfo GetCultureInfoFromName(string cultureName)
        {
            try
            {
                return CultureInfo.CreateSpecificCulture(cultureName);
            }
            catch (ArgumentException)
            {
                // ignore it and fall through
            }
            return null;
        }
    }
}
