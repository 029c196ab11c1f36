/*
 * Progress request for the item given by the lowercase id; both dates are nullable and may be
 * omitted.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 订单进度请求
    /// </summary>
    public class RequestOrdersPlanned
    {
        public int id { get; set; }
        public bool IsOrder { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
