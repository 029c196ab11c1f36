namespace ELLARIO.Services.Extensions
{
    /// <summary>
    /// 异常类型
    /// </summary>
    public enum CustomExceptionType
    {
        /// <summary>
        /// 输入验证异常
        /// </summary>
        InputValidation = 1,

        /// <summary>
        /// 提示异常
        /// </summary>
        hint = 2,

        /// <summary>
        /// 警告异常
        /// </summary>
        Warning = 3,

        /// <summary>
        /// 未知异常
        /// </summary>
        Unknown = 8,
    }

}
