/*
 * Wraps a shared StackExchange.Redis connection in static helpers for strings, hashes, lists,
 * sorted sets, pub/sub and key management. Each operation comes in two forms. The plain form puts
 * the system prefix in front of the caller's key or channel, then calls the CompleteKey form,
 * which sends the key to Redis unchanged. Values are written through ConvertJson and read back
 * through ConvertObj or ConvertList, so strings are stored as raw text and other types as JSON.
 * All calls share the static DBIndex and the connection exposed by Client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELLARIO.Services.Extensions;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ELLARIO.Services.Tool
{
    /// <summary>
    /// Redis缓存服务类
    /// </summary>
    public class RedisHelper
    {
        /// <summary>
        /// Read again on each use, so it reflects the current RedisConnectionHelp.SysCustomKey. The
        /// underscore separates the prefix from the caller's key.
        /// </summary>
        public static string systemKey { get { return RedisConnectionHelp.SysCustomKey + "_"; } }

        /// <summary>
        /// 格式化添加自定义系统key
        /// </summary>
        /// <param name="oldKey">原key</param>
        public static string AddSysCustomKey(string oldKey)
        {
            // Example: with a SysCustomKey of App, oldKey "user:1" becomes "App_user:1". An empty
            // oldKey yields just the prefix, which ClearAllStartsWithKey relies on.
            var prefixKey = systemKey;
            return string.Format("{0}{1}", prefixKey, oldKey);
        }

        /// <summary>
        /// This is static and shared by every caller and thread, so setting DBIndex redirects all
        /// later Db calls. StackExchange.Redis treats -1 as the connection's configured default
        /// database.
        /// </summary>
        private static int dbIndex = -1;  //默认-1，执行库，获取应用配置或系统默认
        public static int DBIndex { get { return dbIndex; } set { dbIndex = value; } }

        /// <summary>
        /// Every data and pub/sub call reaches Redis through this one shared multiplexer. Nothing
        /// in this class opens or disposes it.
        /// </summary>
        public static ConnectionMultiplexer Client
        {
            get
            {
                return RedisConnectionHelp.Instance;
            }
        }

        public static IDatabase Db
        {
            get
            {
                // GetDatabase is called on each read with the current DBIndex, so a change to
                // DBIndex applies from the next call on.
                return Client.GetDatabase(DBIndex);
            }
        }

        #region 内驱

        /// <summary>
        /// Object转换成Json
        /// </summary>
        private static string ConvertJson<T>(T value)
        {
            // The runtime type is checked, so a string passed as object is also stored raw,
            // without JSON quotes. Other values, including null, are serialized compactly with
            // reference loops skipped. Example: "abc" is stored as abc, 5 as 5, and new { Id = 1 }
            // as {"Id":1}.
            return value is string ? value.ToString() : JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Formatting = Formatting.None });
        }
        /// <summary>
        /// string转换成Object
        /// </summary>
        /// <returns></returns>
        private static T ConvertObj<T>(string value)
        {
            // This mirrors ConvertJson. When T is string the stored text is returned as-is; any
            // other T is parsed as JSON. A value written as a raw string but read back as a
            // non-string T is therefore parsed as JSON.
            if (typeof(T).Name.ToLower().Equals("string"))
            {
                return (T)(object)value;
            }
            return JsonConvert.DeserializeObject<T>(value);
        }
        /// <summary>
        /// RedisValue[] 转换成object[]
        /// </summary>
        /// <returns></returns>
        private static List<T> ConvertList<T>(RedisValue[] values)
        {
            List<T> result = new List<T>();
            if (typeof(T).Name.ToLower().Equals("string"))
            {
                // For string results, nil entries cast to null strings rather than being skipped,
                // so positions still line up with the requested fields.
                return values.Select(v => (T)(object)(string)v).ToList();
            }

            // For non-string element types, nil entries become default(T) instead of being passed
            // to the JSON parser.
            values.ForEach(d => { result.Add(d.IsNull ? default(T) : ConvertObj<T>(d)); });
            return result;
        }

        #endregion

        #region String操作

        /// <summary>
        /// 保存单个对象
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="flags"></param>
        public static void StringSet(string key, object value,TimeSpan? expiry=null, When when = When.Always, CommandFlags flags = CommandFlags.None)
        {
            // Writes through StringSetCompleteKey, whose result is discarded. With When.NotExists
            // the caller cannot tell whether the value was written. A null expiry stores the key
            // without a time-to-live.
            StringSetCompleteKey(AddSysCustomKey(key), value, expiry, when, flags);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】保存单个对象
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        /// <param name="flags"></param>
        public static void StringSetCompleteKey(string CompleteKey, object value, TimeSpan? expiry=null, When when = When.Always, CommandFlags flags = CommandFlags.None)
        {
            Db.StringSet(CompleteKey, ConvertJson(value), expiry, when, flags);
        }

        public static void StringAppend(string key, object value, CommandFlags flags = CommandFlags.None)
        {
            // Appends the serialized text to whatever is already stored. After appending JSON for
            // non-string values, the stored text may no longer parse as a single JSON value on
            // read.
            Db.StringAppend(AddSysCustomKey(key), ConvertJson(value), flags);
        }

        public static T StringGetAndSet<T>(string key, object value)
        {
            return StringGetAndSetCompleteKey<T>(AddSysCustomKey(key), value);
        }

        public static T StringGetAndSetCompleteKey<T>(string CompleteKey, object value)
        {
            // GETSET swaps in the new value and returns the previous one in a single command.
            var redisValue =  Db.StringGetSet(CompleteKey, ConvertJson(value));
            // A missing key (nil), an empty value or a whitespace-only value all give default(T).
            // Example: an old value of "  " returns null for string T.
            if (!string.IsNullOrWhiteSpace(redisValue))
            {
                return ConvertObj<T>(redisValue);
            }
            return default(T);
        }

        /// <summary>
        /// 获取单个值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        public static T StringGet<T>(string key)
        {
            return StringGetCompleteKey<T>(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取单个值（自定义Key）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static T StringGetCompleteKey<T>(string CompleteKey)
        {
            var redisValue = Db.StringGet(CompleteKey);
            // The same nil, empty and whitespace rule as StringGetAndSetCompleteKey applies, so a
            // stored blank string reads back as default(T).
            if (!string.IsNullOrWhiteSpace(redisValue))
            {
                return ConvertObj<T>(redisValue);
            }
            return default(T);
        }

        #endregion

        #region Hash操作

        /// <summary>
        /// 判断某个数据是否已经存在
        /// </summary>
        /// <param name="key">HASH_TB_LS_RED_LogInfo:Script</param>
        /// <param name="hashField"></param>
        public static bool HashExists(string key, string hashField)
        {
            return HashExistsCompleteKey(AddSysCustomKey(key), hashField);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】判断某个数据是否已经存在
        /// </summary>
        public static bool HashExistsCompleteKey(string CompleteKey, string hashField)
        {
            // Checks only the field's presence. It returns false both when the field is absent and
            // when the whole hash key is missing.
            return Db.HashExists(CompleteKey, hashField);
        }

        /// <summary>
        /// 移除指定ConfigId的HashField
        /// </summary>
        /// <param name="key"></param>
        /// <param name="hashField"></param>
        public static bool HashDelete(string key, string hashField)
        {
            return HashDeleteCompleteKey(AddSysCustomKey(key), hashField);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】移除指定ConfigId的HashField
        /// </summary>
        public static bool HashDeleteCompleteKey(string CompleteKey, string hashField)
        {
            // Returns true only if the field existed and was removed.
            return Db.HashDelete(CompleteKey, hashField);
        }

        /// <summary>
        /// 移除指定ConfigId的HashField
        /// </summary>
        public static long HashDelete(string key, IEnumerable<string> hashFields)
        {
            return HashDeleteCompleteKey(AddSysCustomKey(key), hashFields);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】移除指定ConfigId的HashField
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        /// <returns>移除成功的条数</returns>
        public static long HashDeleteCompleteKey(string CompleteKey, IEnumerable<string> hashFields)
        {
            // The field names are converted to RedisValue so that all of them go to the server as
            // one multi-field delete.
            var ids = new List<RedisValue>();
            foreach (var hashField in hashFields)
            {
                ids.Add(hashField);
            }
            // Fields that were not present are not counted in the returned total. Example:
            // deleting [a, b] when only a exists returns 1.
            return Db.HashDelete(CompleteKey, ids.ToArray());
        }

        /// <summary>
        /// 存储数据
        /// </summary>
        public static bool HashSet(string key, string hashField, object value)
        {
            return HashSetCompleteKey(AddSysCustomKey(key), hashField, value);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】存储数据
        /// </summary>
        public static bool HashSetCompleteKey(string CompleteKey, string hashField, object value)
        {
            // StackExchange.Redis returns true when the field was newly created and false when an
            // existing field's value was overwritten. The value is written in both cases.
            var returnHashSet = Db.HashSet(CompleteKey, hashField, ConvertJson(value));
            return returnHashSet;
        }

        public static void HashSet(string key, IDictionary hashdic)
        {
            HashSetCompleteKey(AddSysCustomKey(key), hashdic);
        }

        /// <summary>
        /// Each dictionary value goes through ConvertJson and each key through ToSafeString. All
        /// entries are then written in one command with no result returned.
        /// </summary>
        public static void HashSetCompleteKey(string CompleteKey, IDictionary hashdic)
        {
            var entries = new List<HashEntry>();
            foreach (var k in hashdic.Keys)
            {
                entries.Add(new HashEntry(k.ToSafeString(), ConvertJson(hashdic[k])));
            }
            Db.HashSet(CompleteKey, entries.ToArray());
        }

        /// <summary>
        /// 获取单个key的值
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="hashField"></param>
        public static T HashGet<T>(string key, string hashField)
        {
            return HashGetCompleteKey<T>(AddSysCustomKey(key), hashField);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取单个key的值
        /// </summary>
        /// <param name="CompleteKey">Redis Key</param>
        public static T HashGetCompleteKey<T>(string CompleteKey, string hashField)
        {
            var result = Db.HashGet(CompleteKey, hashField);
            // A missing field, an empty value or a whitespace-only value gives default(T),
            // matching StringGetCompleteKey.
            if (!string.IsNullOrWhiteSpace(result))
            {
                return ConvertObj<T>(result);
            }
            return default(T);
        }

        /// <summary>
        /// 获取hashkey所有Redis key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static List<T> HashGet<T>(string key, IEnumerable<string> hashFields)
        {
            return HashGetCompleteKey<T>(AddSysCustomKey(key), hashFields);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取hashkey所有Redis key
        /// </summary>
        public static List<T> HashGetCompleteKey<T>(string CompleteKey, IEnumerable<string> hashFields)
        {
            var rValues = new List<RedisValue>();
            foreach (var hashField in hashFields)
            {
                rValues.Add(hashField);
            }

            // Values come back in the same order as hashFields. Missing fields appear as nil and
            // become null or default(T) in ConvertList. Example: fields [a, b] with only a stored
            // give [valueA, default].
            var result = Db.HashGet(CompleteKey, rValues.ToArray());
            return ConvertList<T>(result);
        }

        /// <summary>
        /// 获取hashkey所有Redis key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        public static Dictionary<string, T> HashGetAll<T>(string key)
        {
            return HashGetAllCompleteKey<T>(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取hashkey所有Redis key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="CompleteKey"></param>
        public static Dictionary<string, T> HashGetAllCompleteKey<T>(string CompleteKey)
        {
            // A missing key returns an empty array, so the method returns an empty dictionary
            // rather than null.
            var result = Db.HashGetAll(CompleteKey);

            var dic = new Dictionary<string, T>();
            foreach (var item in result)
            {
                // Field names are unique within a Redis hash, so Add cannot hit a duplicate.
                // Values are not blank-checked here, so an empty stored value goes straight to
                // ConvertObj.
                dic.Add(item.Name, ConvertObj<T>(item.Value));
            }
            return dic;
        }

        public static List<string> HashKeys(string key)
        {
            return HashKeysCompleteKey(AddSysCustomKey(key));
        }

        public static List<string> HashKeysCompleteKey(string CompleteKey)
        {
            var RedisValueList = Db.HashKeys(CompleteKey);
            return RedisValueList.Select(x => x.ToString()).ToList();
        }

        public static long HashLength(string key)
        {
            return HashLengthCompleteKey(AddSysCustomKey(key));
        }

        public static long HashLengthCompleteKey(string CompleteKey)
        {
            // Returns 0 when the key does not exist.
            return Db.HashLength(CompleteKey);
        }
        public static List<T> HashValues<T>(string key)
        {
            return HashValuesCompleteKey<T>(AddSysCustomKey(key));
        }

        public static List<T> HashValuesCompleteKey<T>(string CompleteKey)
        {
            // Order matches HashKeysCompleteKey only when both calls see the hash unchanged.
            var result = Db.HashValues(CompleteKey);
            return ConvertList<T>(result);
        }
        #endregion

        #region List操作

        /// <summary>
        /// 移除指定ListId的内部List的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void ListRemove<T>(string key, T value)
        {
            ListRemoveCompleteKey(AddSysCustomKey(key), value);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】移除指定ListId的内部List的值
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static void ListRemoveCompleteKey<T>(string CompleteKey, T value)
        {
            // The library's default count of 0 removes every element equal to the serialized
            // value. Matching is by exact text, so the value must serialize the same way it did
            // when pushed. The number removed is discarded.
            Db.ListRemove(CompleteKey, ConvertJson(value));
        }

        /// <summary>
        /// 获取集合中的数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static List<T> ListRange<T>(string key)
        {
            return ListRangeCompleteKey<T>(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取集合中的数据
        /// </summary>
        public static List<T> ListRangeCompleteKey<T>(string CompleteKey)
        {
            // The library defaults of start 0 and stop -1 return the whole list. A missing key
            // gives an empty list.
            var result = Db.ListRange(CompleteKey);
            return ConvertList<T>(result);
        }

        /// <summary>
        /// 入队
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static long ListRightPush<T>(string key, T value)
        {
            return ListRightPushCompleteKey(AddSysCustomKey(key), value);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】入队
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static long ListRightPushCompleteKey<T>(string CompleteKey, T value)
        {
            // Returns the list length after the push. Pairing ListRightPush with ListLeftPop gives
            // first-in-first-out order.
            return Db.ListRightPush(CompleteKey, ConvertJson(value));
        }

        /// <summary>
        /// 出队
        /// </summary>
        /// <param name="key"></param>
        public static T ListRightPop<T>(string key)
        {
            return ListRightPopCompleteKey<T>(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】出队
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static T ListRightPopCompleteKey<T>(string CompleteKey)
        {
            // Takes the element at the right end, which is the most recent ListRightPush. An empty
            // or missing list yields nil and thus default(T).
            var result = Db.ListRightPop(CompleteKey);
            if (!string.IsNullOrWhiteSpace(result))
            {
                return ConvertObj<T>(result);
            }
            return default(T);
        }

        /// <summary>
        /// 入栈
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static long ListLeftPush<T>(string key, T value)
        {
            return ListLeftPushCompleteKey(AddSysCustomKey(key), value);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】入栈
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static long ListLeftPushCompleteKey<T>(string CompleteKey, T value)
        {
            // Returns the new length. Pairing ListLeftPush with ListLeftPop takes the most recent
            // element first.
            return Db.ListLeftPush(CompleteKey, ConvertJson(value));
        }

        /// <summary>
        /// 出栈
        /// </summary>
        /// <param name="key"></param>
        public static T ListLeftPop<T>(string key)
        {
            return ListLeftPopCompleteKey<T>(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】出栈
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static T ListLeftPopCompleteKey<T>(string CompleteKey)
        {
            // An empty or missing list, or a blank element, yields default(T).
            var result = Db.ListLeftPop(CompleteKey);
            if (!string.IsNullOrWhiteSpace(result))
            {
                return ConvertObj<T>(result);
            }
            return default(T);
        }

        /// <summary>
        /// 获得集合中的数量
        /// </summary>
        /// <param name="key"></param>
        public static long ListLength(string key)
        {
            return ListLengthCompleteKey(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获得集合中的数量
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static long ListLengthCompleteKey(string CompleteKey)
        {
            // Returns 0 for a missing key.
            return Db.ListLength(CompleteKey);
        }

        #endregion

        #region SortedSet操作

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="key"></param>
        /// <param name="member"></param>
        /// <param name="score"></param>
        public static bool SortedSetAdd(string key, object member, double score)
        {
            return SortedSetAddCompleteKey(AddSysCustomKey(key), member, score);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】添加
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static bool SortedSetAddCompleteKey(string CompleteKey, object member, double score)
        {
            // Members are compared by their serialized text. This returns true for a new member
            // and false when an existing member only had its score replaced.
            return Db.SortedSetAdd(CompleteKey, ConvertJson(member), score);
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <param name="key"></param>
        public static List<T> SortedSetRangeByRank<T>(string key, long start = 0, long stop = -1, int order = 0)
        {
            return SortedSetRangeByRankCompleteKey<T>(AddSysCustomKey(key), start, stop, order);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取全部
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static List<T> SortedSetRangeByRankCompleteKey<T>(string CompleteKey, long start = 0, long stop = -1, int order = 0)
        {
            // The order value is cast straight to Order, so 0 is ascending and 1 is descending.
            // start and stop are zero-based ranks, and negative values count from the end.
            // Example: start 0, stop 2, order 1 returns the three highest-scored members.
            var result = Db.SortedSetRangeByRank(CompleteKey, start, stop, (Order)order);
            return ConvertList<T>(result);
        }

        /// <summary>
        /// 获取集合中的数量
        /// </summary>
        /// <param name="key"></param>
        public static long SortedSetLength(string key)
        {
            return SortedSetLengthCompleteKey(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】获取集合中的数量
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static long SortedSetLengthCompleteKey(string CompleteKey)
        {
            // Returns 0 for a missing key.
            return Db.SortedSetLength(CompleteKey);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="key"></param>
        /// <param name="member"></param>
        public static bool SortedSetRemove(string key, object member)
        {
            return SortedSetRemoveCompleteKey(AddSysCustomKey(key), member);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】删除
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static bool SortedSetRemoveCompleteKey(string CompleteKey, object member)
        {
            // The member must serialize to the same text it had when added, or nothing is removed
            // and false is returned.
            return Db.SortedSetRemove(CompleteKey, ConvertJson(member));
        }

        /// <summary>
        /// 自增
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static double SortedSetIncrement(string key, object member, double value = 1)
        {
            return SortedSetIncrementCompleteKey(AddSysCustomKey(key), member, value);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】自增
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static double SortedSetIncrementCompleteKey(string CompleteKey, object member, double value = 1)
        {
            // Returns the new score. A member that is absent is created with score equal to value.
            // Example: incrementing a new member by the default of 1 gives 1.
            return Db.SortedSetIncrement(CompleteKey, ConvertJson(member), value);
        }

        #endregion

        #region 发布订阅

        /// <summary>
        /// 订阅表KeyPatterns
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handler"></param>
        public static void Subscribe<T>(string channel, Action<RedisChannel, T> handler = null)
        {
            // Only the channel gets the system prefix, so a publisher must use Publish with the
            // same unprefixed name, or PublishComplete with the full name.
            SubscribeComplete(AddSysCustomKey(channel), handler);
        }

        /// <summary>
        /// 【注意原生Key不加前缀】订阅表KeyPatterns
        /// </summary>
        /// <param name="CompleteChannel">完整的原生Key</param>
        /// <param name="handler"></param>
        public static void SubscribeComplete<T>(string CompleteChannel, Action<RedisChannel, T> handler = null)
        {
            var sub = Client.GetSubscriber();
            // The callback runs on the connection's message-handling path, not on the subscribing
            // thread.
            sub.Subscribe(CompleteChannel, (channel, message) =>
            {
                if (handler == null)
                {
                    // With no handler, messages are only written to the console and are never
                    // deserialized.
                    Console.WriteLine(CompleteChannel + " 订阅收到消息：" + message);
                }
                else
                {
                    // The message is converted to string first so that ConvertObj applies the same
                    // raw-string or JSON rule used when it was published.
                    string msg = message;
                    handler(channel, ConvertObj<T>(msg));
                }
            });
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="msg"></param>
        public static long Publish(string channel, object msg)
        {
            // The message is already a string after this ConvertJson, so the second ConvertJson in
            // PublishComplete leaves it unchanged and the payload is encoded only once.
            return PublishComplete(AddSysCustomKey(channel), ConvertJson(msg));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】发布
        /// </summary>
        /// <param name="CompleteChannel">完整的原生Key</param>
        /// <param name="msg"></param>
        public static long PublishComplete(string CompleteChannel, object msg)
        {
            var sub = Client.GetSubscriber();
            // Returns how many subscribers received the message. 0 means no one was listening on
            // that exact channel.
            return sub.Publish(CompleteChannel, ConvertJson(msg));
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="channel"></param>
        public static void Unsubscribe(string channel)
        {
            UnsubscribeComplete(AddSysCustomKey(channel));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】取消订阅
        /// </summary>
        /// <param name="CompleteChannel">完整的原生Key</param>
        public static void UnsubscribeComplete(string CompleteChannel)
        {
            var sub = Client.GetSubscriber();
            // Drops all handlers for this channel on this connection's subscriber, including ones
            // registered elsewhere in the program.
            sub.Unsubscribe(CompleteChannel);
        }

        /// <summary>
        /// 取消全部订阅
        /// </summary>
        public static void UnsubscribeAll()
        {
            var sub = Client.GetSubscriber();
            // Affects every subscription made through the shared Client, not just those made by
            // this class.
            sub.UnsubscribeAll();
        }
        #endregion

        #region key

        /// <summary>
        /// 验证某个key是否存在
        /// </summary>
        public static bool CheckKey(string key)
        {
            return CheckKeyCompleteKey(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】验证某个key是否存在
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static bool CheckKeyCompleteKey(string CompleteKey)
        {
            // Uses the current DBIndex database.
            return Db.KeyExists(CompleteKey);
        }

        /// <summary>
        /// 获取所有以系统前缀开头的key（包含前缀）
        /// </summary>
        public static List<string> GetAllKey()
        {
            var list = new List<string>();
            var prefixKey = systemKey;
            // Every endpoint of the multiplexer is scanned, and the prefix filter is applied in
            // memory after fetching all key names.
            foreach (var endPoint in Client.GetEndPoints())
            {
                var server = Client.GetServer(endPoint);
                // Keys is called without a database argument, so DBIndex is not passed here. The
                // pattern "*" fetches every key on the server before filtering.
                var keys = server.Keys(pattern: "*").Select(d => d.ToString()).ToList();
                // The returned names keep the prefix. Pass them to the CompleteKey methods,
                // because the plain methods would add the prefix a second time.
                var workKeys = keys.Where(x => x.StartsWith(prefixKey)).ToList();
                list.AddRange(workKeys);
            }
            return list;
        }

        /// <summary>
        /// 移除key
        /// </summary>
        /// <param name="key"></param>
        public static bool RemoveKey(string key)
        {
            // Returns true only if a key was actually deleted.
            return RemoveKeyCompleteKey(AddSysCustomKey(key));
        }

        /// <summary>
        /// 【注意原生Key不加前缀】移除key
        /// </summary>
        /// <param name="CompleteKey">完整的原生Key</param>
        public static bool RemoveKeyCompleteKey(string CompleteKey)
        {
            return Db.KeyDelete(CompleteKey);
        }

        /// <summary>
        /// 清除所有指定前缀key
        /// </summary>
        /// <param name="key"></param>
        public static long ClearAllStartsWithKey(string key = "")
        {
            // Only successful deletes are counted. A key removed by someone else between listing
            // and deleting does not add to the total.
            var count = 0L;
            var allkey = GetAllKey();
            foreach (var item in allkey)
            {
                // The prefix is rebuilt for each item. With the default empty key the test reduces
                // to systemKey, which every listed key already matches, so the method behaves like
                // ClearAllKey. Example: key "user" deletes both App_user:1 and App_users when the
                // prefix is App.
                if (item.StartsWith(AddSysCustomKey(key)))
                {
                    if (Db.KeyDelete(item))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 清除全部
        /// </summary>
        public static long ClearAllKey()
        {
            var count = 0L;
            var allkey = GetAllKey();
            foreach (var item in allkey)
            {
                // Deletes only keys carrying the system prefix, as listed by GetAllKey, not the
                // whole database. The count shows how many of those deletes succeeded.
                if (Db.KeyDelete(item))
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
    }
}
