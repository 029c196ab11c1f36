/*
 * Real-time request that carries only an integer Order.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 订单实时统计请求
    /// </summary>
    public class RequestOrdersRealTime
    {
        public int Order { get; set; }
    }
}
