/*
 * Exercises the in-process and Redis cache helpers. Each loader delegate bumps a counter, so every
 * assertion shows whether a value came from the store or from a fresh load. Each test calls
 * Support.Reset before it touches any key.
 */
using System.Collections.Generic;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Enums;
using ELLARIO.Services.Tool;
using Xunit;

namespace ELLARIO.Tests
{
    public class CacheTests
    {
        [Fact]
        public void InProcessCacheStoresOnlyWithATimeAndClears()
        {
            Support.Reset();
            int loads = 0;
            // Without a time argument the MVC helper keeps nothing. The loader runs on every call,
            // giving 1 and then 2, and GetVaue afterwards returns default(int), which is 0.
            Assert.Equal(1, BaseCacheHelpMVC.GetCache("mvc", () => ++loads));
            Assert.Equal(2, BaseCacheHelpMVC.GetCache("mvc", () => ++loads));
            Assert.Equal(0, BaseCacheHelpMVC.GetVaue<int>("mvc"));

            // With a five-minute lifetime the third load is stored, so the next call returns 3 and
            // the counter stays at 3.
            Assert.Equal(3, BaseCacheHelpMVC.GetCache("mvc", () => ++loads, CacheTimeType.ByMinutes, 5));
            Assert.Equal(3, BaseCacheHelpMVC.GetCache("mvc", () => ++loads, CacheTimeType.ByMinutes, 5));
            BaseCacheHelpMVC.SetCache("mvc", () => 10, CacheTimeType.ByHours, 1);
            Assert.Equal(10, BaseCacheHelpMVC.GetVaue<int>("mvc"));
            BaseCacheHelpMVC.ClearCache("mvc");
            Assert.Equal(0, BaseCacheHelpMVC.GetVaue<int>("mvc"));

            // A null load result is returned but not kept. The next call loads "a", and the call
            // after that gets the stored "a" instead of "b".
            Assert.Null(BaseCacheHelpMVC.GetCacheHelp<string>("help", () => null));
            Assert.Equal("a", BaseCacheHelpMVC.GetCacheHelp("help", () => "a"));
            Assert.Equal("a", BaseCacheHelpMVC.GetCacheHelp("help", () => "b"));
        }

        [Fact]
        public void RedisCacheStoresClearsAndKeepsHashes()
        {
            Support.Reset();
            int loads = 0;
            Assert.Equal(new List<int> { 1 }, BaseCacheHelp.GetCache("redis", () => new List<int> { ++loads }));
            Assert.Equal(new List<int> { 1 }, BaseCacheHelp.GetCache("redis", () => new List<int> { ++loads }));
            // The stored key carries a prefix, and this line checks the key in its full form.
            Assert.True(RedisHelper.CheckKeyCompleteKey("ELLARIO_Test_redis"));
            // A null loader result is not written, so the key stays absent.
            Assert.Null(BaseCacheHelpRedis.GetCache<string>("none", () => null));
            Assert.False(BaseCacheHelpRedis.CheckKey("none"));

            BaseCacheHelpRedis.SetCache("redis", () => new List<int> { 7 });
            Assert.Equal(new List<int> { 7 }, BaseCacheHelpRedis.GetVaue<List<int>>("redis"));
            BaseCacheHelpRedis.ClearCache("redis");
            Assert.Null(BaseCacheHelpRedis.GetVaue<List<int>>("redis"));

            BaseCacheHelpRedis.SetHashCache("hash", "1", "one");
            BaseCacheHelpRedis.SetHashCache("hash", new Dictionary<string, string> { { "2", "two" } });
            Assert.Equal("one", BaseCacheHelpRedis.GetHashCache("hash", "1", () => "other"));
            Assert.Equal("three", BaseCacheHelpRedis.GetHashCache("hash", "3", () => "three"));
            // Fields set one at a time, fields set from a dictionary, and a field filled by the
            // loader for a missing entry all land in one hash, giving three fields.
            Assert.Equal(3, BaseCacheHelpRedis.GetHashAllCache<string>("hash").Count);
        }
    }
}
