using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Services.Enums
{
    /// <summary>
    /// 缓存时间单位
    /// </summary>
    public enum CacheTimeType
    {
        /// <summary>
        /// 单元 - 分钟
        /// </summary>
        ByMinutes = 0,

        /// <summary>
        /// 单元 - 小时
        /// </summary>
        ByHours = 1,

        /// <summary>
        /// 单元 - 天数
        /// </summary>
        ByDays = 2,

        /// <summary>
        /// 单元 - 年
        /// </summary>
        ByYears = 3
    }

    /// <summary>
    /// Short字符串对应的模型定义的长度
    /// </summary>
    public enum ShortStringVersion
    {
        /// <summary>
        /// 版本1对应48位字符串
        /// </summary>
        [MaxLength(6)]
        [Description("版本1")]
        Version_1 = 5,
        /// <summary>
        /// 版本2对应64位字符串
        /// </summary>
        [MaxLength(8)]
        [Description("版本2")]
        Version_2 = 4,
        /// <summary>
        /// 版本3对应80位字符串
        /// </summary>
        [Description("版本3")]
        [MaxLength(10)]
        Version_3 = 3,
        /// <summary>
        /// 版本4对应120位字符串
        /// </summary>
        [MaxLength(15)]
        [Description("版本4")]
        Version_4 = 2,
        /// <summary>
        /// 版本5对应240位字符串
        /// </summary>
        [Description("版本5")]
        [MaxLength(30)]
        Version_5 = 1
    }
}
