namespace ELLARIO.Services.DBUtility
{
    /// <summary>
    /// Values are implicit, 0 to 4 by declaration order, so None is the default and reordering
    /// shifts later values.
    /// </summary>
    public enum EffentNextType
    {
        /// <summary>
        /// 不执行触发事件
        /// </summary>
        None,

        /// <summary>
        /// 当存在相同记录返回受影响行数时候执行触发事件
        /// </summary>
        WhenHaveContine,

        /// <summary>
        /// 当不存在相同记录返回受影响数行时候才执行触发事件
        /// </summary>
        WhenNoHaveContine,

        /// <summary>
        /// 只要执行SQL语句就执行触发事件
        /// </summary>
        ExcuteEffectRows,

        /// <summary>
        /// 征求事执行触发事件
        /// </summary>
        SolicitationEvent
    }
}
