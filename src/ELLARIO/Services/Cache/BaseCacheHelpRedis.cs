using ELLARIO.Services.Enums;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using System;
using System.Collections.Generic;

namespace ELLARIO.Services.Cache
{
    /// <summary>
    /// redis缓存 由于Redis只支持简单的key/value类型的数据存储，当需要存储list、set等类型的时候，需要先把列表、对象等类型的数据序列化
    /// 这里将list、对象等序列化为json个字符串
    /// </summary>
    public abstract class BaseCacheHelpRedis
    {
        /// <summary>
        /// 获得缓存数据（缓存的key,查询数据的方法，缓存时长）
        /// </summary>
        /// <typeparam name="T">实体以及列表</typeparam>
        /// <param name="key">缓存的key</param>
        /// <param name="setAction">查询数据的方法</param>
        /// <param name="expiry">缓存时长，可传可不传</param>
        /// <returns></returns>
        public static T GetCache<T>(string key, Func<T> setAction, TimeSpan? expiry = null)
        {
            if (RedisHelper.CheckKey(key))
            {
                return RedisHelper.StringGet<T>(key);
            }
            else
            {
                // A null result is not written, so the loader runs again on each call until it
                // returns a value. An empty list is not null and is cached.
                var data = setAction();
                if (data != null)
                {
                    RedisHelper.StringSet(key, data, expiry);
                }
                return data;
            }
        }

        /// <summary>
        /// 完全更新缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setAction"></param>
        /// <param name="expiry"></param>
        public static void SetCache<T>(string key, Func<T> setAction, TimeSpan? expiry = null)
        {
            // A null result leaves the current entry unchanged; it does not clear it.
            var data = setAction();
            if (data != null)
            {
                RedisHelper.StringSet(key, data, expiry);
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
            if (RedisHelper.CheckKey(key))
            {
                return RedisHelper.StringGet<T>(key);
            }
            else
            {
                // This is also what a missing key gives, so callers cannot tell a stored 0 or null
                // from no entry.
                return default(T);
            }
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearCache(string key)
        {
            if (RedisHelper.CheckKey(key))
            {
                RedisHelper.RemoveKey(key);
            }
        }
        /// <summary>
        /// 当作三级缓存用这种方法--自动根据key设置(哈希)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="sid"></param>
        /// <param name="setAction"></param>
        /// <returns></returns>
        public static T GetHashCache<T>(string key, string sid, Func<T> setAction)
        {
            // The test is per field. The hash key may exist while this sid field does not, and
            // only the missing field is loaded and added.
            if (RedisHelper.HashExists(key, sid))
            {
                return RedisHelper.HashGet<T>(key, sid);
            }
            else
            {
                var data = setAction();
                if (data != null)
                {
                    // Null is not stored, so a missing row is queried again on every call.
                    RedisHelper.HashSet(key, sid, data);
                }
                return data;
            }
        }
        /// <summary>
        /// 添加哈希缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="sid"></param>
        /// <param name="model"></param>
        public static void SetHashCache<T>(string key, string sid, T model)
        {
            RedisHelper.HashSet(key, sid, model);
        }
        /// <summary>
        /// 添加哈希缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dic"></param>
        public static void SetHashCache<T>(string key, Dictionary<string, T> dic)
        {
            RedisHelper.HashSet(key, dic);
        }
        /// <summary>
        /// 获取哈希缓存列表
        /// </summary>
        /// <param name="key"></param>
        public static Dictionary<string, T> GetHashAllCache<T>(string key)
        {
            return RedisHelper.HashGetAll<T>(key);
        }
        /// <summary>
        /// 检查缓存
        /// </summary>
        /// <param name="key"></param>
        public static bool CheckKey(string key)
        {
            return RedisHelper.CheckKey(key);
        }
    }
}
