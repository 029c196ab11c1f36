/*
 * Extension methods that use a string as a key into HttpRuntime.Cache, a single cache shared by
 * every request in the application process. Entries vanish when the process restarts or when the
 * cache evicts them, so a CheckCache followed by GetCache can still find nothing.
 */
using System;
using System.Web;
using ELLARIO.Services.Enums;

namespace ELLARIO.Services.Extensions
{
    /// <summary>
    /// 进程内缓存（HttpRuntime.Cache）
    /// </summary>
    public static class CacheExtensions
    {
        public static bool CheckCache(this string key)
        {
            return HttpRuntime.Cache[key] != null;
        }

        public static T GetCache<T>(this string key)
        {
            // A missing key yields null, which works for reference types, but unboxing it throws
            // for a value type such as int; a stored value of another type throws
            // InvalidCastException.
            return (T)HttpRuntime.Cache[key];
        }

        /// <summary>
        /// 不过期地写入；null 只移除原有的值
        /// </summary>
        public static void SetCache(this string key, object value)
        {
            if (value == null)
            {
                ClearCache(key);
                return;
            }
            // Insert replaces any existing entry under the same key.
            HttpRuntime.Cache.Insert(key, value);
        }

        /// <summary>
        /// 按时长写入
        /// </summary>
        public static void SetCache(this string key, object value, CacheTimeType cacheTimeType, int cacheTime)
        {
            DateTime now = DateTime.Now;
            DateTime expires;
            switch (cacheTimeType)
            {
                case CacheTimeType.ByHours: expires = now.AddHours(cacheTime); break;
                case CacheTimeType.ByDays: expires = now.AddDays(cacheTime); break;
                case CacheTimeType.ByYears: expires = now.AddYears(cacheTime); break;
                default: expires = now.AddMinutes(cacheTime); break;
            }
            HttpRuntime.Cache.Insert(key, value, null, expires, System.Web.Caching.Cache.NoSlidingExpiration);
        }

        public static void ClearCache(this string key)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }
}
