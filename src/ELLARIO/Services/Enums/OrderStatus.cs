using System.ComponentModel;

namespace ELLARIO.Services.Enums
{
    /// <summary>
    /// 订单的具体状态
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// 已下单待转M/O
        /// </summary>
        [Description("已下单待转M/O")]
        PlaceOrder = 1,
        /// <summary>
        /// 已转M/O待制条码
        /// </summary>
        [Description("已转M/O待制条码")]
        MOrder = 2,
        /// <summary>
        /// 已制SN待制计划
        /// </summary>
        [Description("已制SN待制计划")]
        SnRules = 3,
        /// <summary>
        /// 已制计划待生产
        /// </summary>
        [Description("已制计划待生产")]
        ProductionPlan = 4,
        /// <summary>
        /// 生产中
        /// </summary>
        [Description("生产中")]
        InProduction = 5,
        /// <summary>
        /// 完成生产
        /// </summary>
        [Description("完成生产")]
        CompleteProduction = 6,
        /// <summary>
        /// 已完成
        /// </summary>
        [Description("已完成")]
        Completed = 7,
        /// <summary>
        /// 取消
        /// </summary>
        [Description("取消")]
        Cancel = -1,
        /// <summary>
        /// 暂停中
        /// </summary>
        [Description("暂停中")]
        Suspend = -2
    }
}
