/*
 * QA log query by ProjectID, with optional nullable start and end dates.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA记录查询请求
    /// </summary>
    public class RequestQALogSearch
    {
        public int ProjectID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
