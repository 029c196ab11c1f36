/*
 * Pairs a DAYS text label with an integer Total.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 每日测试数
    /// </summary>
    public class OrderTestLogData
    {
        public string DAYS { get; set; }
        public int Total { get; set; }
    }
}
