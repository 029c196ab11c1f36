/*
 * Wraps CacheExtensions in a read-through cache: each getter checks the key, returns the stored
 * value on a hit, and runs the supplied loader on a miss. GetCache and SetCache write the loaded
 * value only when it is non-null and both a time type and a duration are given. Called without
 * those two arguments, they leave the key unset. GetCacheHelp writes whatever its loader returns,
 * while GetVaue and ClearCache never load anything.
 */
using ELLARIO.Services.Enums;
using ELLARIO.Services.Extensions;
using System;

namespace ELLARIO.Services.Cache
{
    /// <summary>
    /// mvc缓存
    /// </summary>
    public abstract class BaseCacheHelpMVC
    {
        /// <summary>
        /// 获得缓存数据（缓存的key,缓存对象，缓存方法，缓存类型，缓存时长）
        /// </summary>
        /// <typeparam name="T">实体以及列表</typeparam>
        /// <param name="key">缓存的key</param>
        /// <param name="setAction">查询数据的方法</param>
        /// <param name="cacheTimeType">缓存时长的类型（例如分钟，小时。。）但是可传可不传</param>
        /// <param name="cacheTime">缓存时长</param>
        /// <returns></returns>
        public static T GetCache<T>(string key, Func<T> setAction, CacheTimeType? cacheTimeType = null, int? cacheTime = null)
        {
            if (CacheExtensions.CheckCache(key))
            {
                return CacheExtensions.GetCache<T>(key);
            }
            else
            {
                var data = setAction();
                // A null result is not written, so a loader that returns null runs again on the
                // next call with the same key.
                if (data != null)
                {
                    //再判断是否传进来的缓存类型和时长都不为空
                    if (cacheTimeType.HasValue && cacheTime.HasValue)
                        CacheExtensions.SetCache(key, data, cacheTimeType.Value, cacheTime.Value);
                }
                return data;
            }
        }

        /// <summary>
        /// 完全更新缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="setAction"></param>
        /// <param name="cacheTimeType"></param>
        /// <param name="cacheTime"></param>
        public static void SetCache<T>(string key, Func<T> setAction, CacheTimeType? cacheTimeType = null, int? cacheTime = null)
        {
            var data = setAction();
            if (data != null)
            {
                //再判断是否传进来的缓存类型和时长都不为空
                if (cacheTimeType.HasValue && cacheTime.HasValue)
                    CacheExtensions.SetCache(key, data, cacheTimeType.Value, cacheTime.Value);
            }
        }
        /// <summary>
        /// 仅获取有无缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetVaue<T>(string key)
        {
            if (CacheExtensions.CheckCache(key))
            {
                return CacheExtensions.GetCache<T>(key);
            }
            else
            {
                // A missing key gives default(T): null for reference types, 0 or false for value
                // types, so a stored zero and a missing key look the same to the caller.
                return default(T);
            }
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearCache(string key)
        {
            if (CacheExtensions.CheckCache(key))
            {
                CacheExtensions.ClearCache(key);
            }
        }
        /// <summary>
        /// 当作三级缓存用这种方法--自动根据key设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static T GetCacheHelp<T>(string key, Func<T> action)
        {
            if (CacheExtensions.CheckCache(key))
            {
                return CacheExtensions.GetCache<T>(key);
            }
            else
            {
                var data = action();
                // Unlike GetCache, the result goes to the two-argument SetCache with no null check
                // and no time arguments.
                CacheExtensions.SetCache(key, data);
                return data;
            }
        }
    }
}
