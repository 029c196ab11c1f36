/*
 * Holds one lazily created Redis connection shared by the process, plus a key prefix read from
 * configuration.
 */
using System;
using StackExchange.Redis;

namespace ELLARIO.Services.Tool
{
    /// <summary>
    /// Redis 连接：前缀取 appSettings RedisKey，连接串取 RedisConnection
    /// </summary>
    public static class RedisConnectionHelp
    {
        /// <summary>
        /// Read once when the type initializes; null when RedisKey is absent.
        /// </summary>
        public static readonly string SysCustomKey = ConfigHelper.GetConfigString("RedisKey");

        /// <summary>
        /// Connects only once, even under concurrent first access; if Connect throws, Lazy caches
        /// that exception and rethrows it on every later access.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> instance = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(ConfigHelper.GetConfigString("RedisConnection")));

        /// <summary>
        /// 进程内共用的连接
        /// </summary>
        public static ConnectionMultiplexer Instance
        {
            get { return instance.Value; }
        }
    }
}
