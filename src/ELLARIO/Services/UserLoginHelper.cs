/*
 * Logs in manage users with a session entry and two cookies: one holds the user name, and the
 * other holds a MachineKey-protected token of the name's MD5 plus the stored password hash.
 * GetUserLoginBy checks credentials and writes all three. CurrentUser and CurrentUserAsync try the
 * session first, then rebuild the user from the cookies through a database query. CheckUserLogin
 * does only the cookie check, and UserLogout signs out and expires both cookies.
 */
using ELLARIO.Domain.Entities;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;

namespace ELLARIO.Services
{
    public static class UserLoginHelper
    {
        /// <summary>
        /// The cookie and session key names are the MD5 of the configured DBName plus a suffix, so
        /// each database gets its own names.
        /// </summary>
        private static string CookieName_User = StringExtensions.ToMD5(ConfigHelper.GetConfigString("DBName") + "_User");
        private static string CookieName_Token = StringExtensions.ToMD5(ConfigHelper.GetConfigString("DBName") + "_Token");
        /// <summary>
        /// Protect and Unprotect are given the same purpose string, and data protected under any
        /// other purpose fails to unprotect.
        /// </summary>
        private const string TokenPurpose = "UserLoginHelper.Token";

        private static string ProtectToken(string text)
        {
            byte[] data = MachineKey.Protect(Encoding.UTF8.GetBytes(text), TokenPurpose);
            return HttpServerUtility.UrlTokenEncode(data);
        }

        /// <summary>
        /// Returns null when either input is empty, the value is not valid url-token data,
        /// unprotecting fails, or the first 32 characters differ from keyword.ToMD5(). For user
        /// name admin, the token text is ToMD5("admin") followed by the hash, and the text after
        /// those 32 characters is returned.
        /// </summary>
        private static string GetTokenPassword(string keyword, string value)
        {
            if (string.IsNullOrEmpty(keyword) || string.IsNullOrEmpty(value)) return null;
            try
            {
                byte[] encoded = HttpServerUtility.UrlTokenDecode(value);
                if (encoded == null) return null;
                byte[] data = MachineKey.Unprotect(encoded, TokenPurpose);
                if (data == null) return null;
                string text = Encoding.UTF8.GetString(data);
                if (text.Length <= 32 || text.Substring(0, 32) != keyword.ToMD5()) return null;
                return text.Substring(32);
            }
            catch (CryptographicException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
        public static TBL_UTS_Manage_User GetUserLoginBy(string keyword, string password)
        {
            // The password is hashed twice with MD5, the form compared with the Password column
            // and placed in the token.
            string pwd = password.ToMD5().ToMD5();

            using (var m = new Uts_ManageEntities())
            {
                // SingleOrDefault throws if more than one row matches the trimmed name and hash.
                var user = m.TBL_UTS_Manage_User.SingleOrDefault(a => a.UserName == keyword.Trim() && a.Password == pwd);
                if (user != null)
                {
                    HttpContext.Current.Session[CookieName_User] = user;
                    CookieExtensions.WriteCookie(CookieName_User, keyword, 60);
                    // The token text is keyword.ToMD5() plus pwd, the layout that GetTokenPassword
                    // splits at 32 characters.
                    CookieExtensions.WriteCookie(CookieName_Token, ProtectToken(keyword.ToMD5() + pwd), 60);
                    return user;
                }
                return null;
            }
        }

        /// <summary>
        /// 获取当前登录用户
        /// </summary>
        public static TBL_UTS_Manage_User CurrentUser()
        {
            // A session hit skips the cookie check and the database query entirely.
            TBL_UTS_Manage_User user = HttpContext.Current.Session[CookieName_User] as TBL_UTS_Manage_User;
            if (user != null) return user;
            if (HttpContext.Current.Request.Cookies[CookieName_User] != null && HttpContext.Current.Request.Cookies[CookieName_Token]!=null)
            {
                string keyword = HttpContext.Current.Request.Cookies[CookieName_User].Value;
                string value = HttpContext.Current.Request.Cookies[CookieName_Token].Value;
                string pwd = GetTokenPassword(keyword, value);
                if (pwd == null) return null;
                var uts = new Uts_ManageEntities();
                // A user restored from cookies is returned without being put into the session, so
                // later requests without a session entry repeat this query.
                user = uts.TBL_UTS_Manage_User.SingleOrDefault(a => a.UserName == keyword.Trim() && a.Password == pwd);
                uts.Dispose();
                if (user != null)
                {
                    return user;
                }
            }
            return null;
        }
        public static TBL_UTS_Manage_User CurrentUserAsync(System.Web.HttpContext context)
        {
            // Same steps as CurrentUser, but it reads the supplied context instead of
            // HttpContext.Current.
            TBL_UTS_Manage_User user = context.Session[CookieName_User] as TBL_UTS_Manage_User;
            if (user != null) return user;
            if (context.Request.Cookies[CookieName_User] != null && context.Request.Cookies[CookieName_Token] != null)
            {
                string keyword = context.Request.Cookies[CookieName_User].Value;
                string value = context.Request.Cookies[CookieName_Token].Value;
                string pwd = GetTokenPassword(keyword, value);
                if (pwd == null) return null;
                var uts = new Uts_ManageEntities();
                user = uts.TBL_UTS_Manage_User.SingleOrDefault(a => a.UserName == keyword.Trim() && a.Password == pwd);
                uts.Dispose();
                if (user != null)
                {
                    return user;
                }
            }
            return null;
        }
        /// <summary>
        /// 用户退出
        /// </summary>
        public static void UserLogout()
        {
            //登出
            if (CheckUserLogin())
            {
                // This runs only after CheckUserLogin has found and validated both cookies, which
                // RemoveUser then reads.
                string name = HttpContext.Current.User.Identity.Name;
                FormsAuthentication.SignOut();
                RemoveUser(name);
            }
        }
        /// <summary>
        /// 移除用户信息
        /// </summary>
        public static void RemoveUser(string ID)
        {
            HttpContext.Current.Session.Clear();
            // Both cookies must be present in the request, which UserLogout ensures by checking
            // them first.
            var cookieUser = HttpContext.Current.Request.Cookies[CookieName_User];
            // Re-adding each cookie with yesterday's expiry makes the browser delete it.
            cookieUser.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.Cookies.Add(cookieUser);
            var cookieCode = HttpContext.Current.Request.Cookies[CookieName_Token];
            cookieCode.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.Cookies.Add(cookieCode);
        }
        /// <summary>
        /// 校验用户是否登录
        /// </summary>
        public static bool CheckUserLogin()
        {
            // Checks the cookies against the database on every call and ignores the session,
            // unlike CurrentUser.
            if (HttpContext.Current.Request.Cookies[CookieName_User] != null && HttpContext.Current.Request.Cookies[CookieName_Token] != null)
            {
                string keyword = HttpContext.Current.Request.Cookies[CookieName_User].Value;
                string value = HttpContext.Current.Request.Cookies[CookieName_Token].Value;
                string pwd = GetTokenPassword(keyword, value);
                if (pwd == null) return false;
                var uts = new Uts_ManageEntities();
                var user = uts.TBL_UTS_Manage_User.SingleOrDefault(a => a.UserName == keyword.Trim() && a.Password == pwd);
                uts.Dispose();
                if (user != null) return true;
            }
            return false;
        }
    }
}
