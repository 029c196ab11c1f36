/*
 * Paged date-range query; page and pagesize stay 0 when not set, and both dates are nullable.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 按日期查询测试记录请求
    /// </summary>
    public class RequestTestLogDateSearch
    {
        public int ProjectID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int page { get; set; }
        public int pagesize { get; set; }
    }
}
