using System.Configuration;

namespace ELLARIO.Services.Tool
{
    /// <summary>
    /// 配置读取
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// appSettings 中的值，没有时为 null
        /// </summary>
        public static string GetConfigString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
