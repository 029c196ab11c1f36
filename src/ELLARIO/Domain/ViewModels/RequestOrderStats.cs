/*
 * Order statistics request; both dates are nullable, so a request may omit either one.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 订单统计请求
    /// </summary>
    public class RequestOrderStats
    {
        public int ProjectID { get; set; }
        public bool IsOrder { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
