using System.ComponentModel;

namespace ELLARIO.Services.Enums
{
    /// <summary>
    /// 登入用户类型
    /// </summary>
    public enum LoginInfoType
    {
        /// <summary>
        /// 角色-管理员
        /// </summary>
        [Description("管理人员")]
        Manager = 2,

        /// <summary>
        /// 角色-用户
        /// </summary>
        [Description("用户")]
        User = 4
    }
}
