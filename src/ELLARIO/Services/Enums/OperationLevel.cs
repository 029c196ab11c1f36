using System.ComponentModel;

namespace ELLARIO.Services.Enums
{
    /// <summary>
    /// 支持的查询类型
    /// </summary>
    public enum OperationLevel
    {
        /// <summary>
        /// 只读
        /// </summary>
        [Description("只读")]
        ReadOnly = 10,

        /// <summary>
        /// 读写
        /// </summary>
        [Description("读写")]
        ReadWrite = 20,

        /// <summary>
        /// 完全控制
        /// </summary>
        [Description("完整")]
        Full = 30
    }
}
