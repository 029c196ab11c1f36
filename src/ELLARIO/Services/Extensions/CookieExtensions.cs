/*
 * Reads, writes, checks and expires cookies through HttpContext.Current, so each method needs a
 * live ASP.NET request. The write methods reuse the incoming request cookie of the same name if
 * there is one, set its value and append it to the response. RemoveCookie sends an already expired
 * cookie and also drops the name from the request collection, so later reads in the same request
 * no longer see it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ELLARIO.Services.Extensions
{
    /// <summary>
    /// Cookie操作
    /// </summary>
    public static class CookieExtensions
    {
        #region Cookies操作
        /// <summary>
        /// 写入客户端Cookies
        /// </summary>
        /// <param name="strName">Cookies名称</param>
        /// <param name="strValue">值</param>
        public static void WriteCookie(string strName, string strValue)
        {
            // A null lookup means the browser sent no cookie of this name, so a new one is
            // created.
            HttpCookie cookie = HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            // No Expires is set here, so the cookie stays a session cookie that the browser drops
            // when it closes.
            cookie.Value = strValue;
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// 写入客户端Cookies
        /// </summary>
        /// <param name="strName">Cookies名称</param>
        /// <param name="strValue">值</param>
        /// <param name="expires">有效期分钟</param>
        public static void WriteCookie(string strName, string strValue, int expires)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = strValue;
            // Expires is relative to the server's local clock. For example, expires = 30 keeps the
            // cookie for half an hour, and zero or a negative number gives a time at or before
            // now.
            cookie.Expires = DateTime.Now.AddMinutes(expires);
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// 读取Cookies
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static string GetCookie(string strName)
        {
            // A missing cookie gives an empty string rather than null, so callers can't tell it
            // from a cookie with an empty value; CheckCookie makes that distinction.
            if (HttpContext.Current.Request.Cookies != null && HttpContext.Current.Request.Cookies[strName] != null)
                return HttpContext.Current.Request.Cookies[strName].Value.ToString();
            else
                return "";
        }

        /// <summary>
        /// 判断Cookies是否存在
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static bool CheckCookie(string strName)
        {
            return HttpContext.Current.Request.Cookies[strName] != null;
        }

        /// <summary>
        /// 删除Cookies
        /// </summary>
        /// <param name="strName"></param>
        public static void RemoveCookie(string strName)
        {
            // An expiry of yesterday tells the browser to delete the cookie. Removing it from the
            // request as well stops GetCookie and CheckCookie from returning the old value later
            // in this request.
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(strName) { Expires = DateTime.Now.AddDays(-1) });
            HttpContext.Current.Request.Cookies.Remove(strName);
        }
        #endregion
    }
}
