/*
 * Today's output header for one order, with its dates as preformatted strings.
 */
using System.Collections.Generic;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 今日产出
    /// </summary>
    public class ResponseEveryDaySearch
    {
        public string ProjectName { get; set; }
        public string OrderNo { get; set; }
        public int OrderCount { get; set; }
        public string CreateTime { get; set; }
        public string DeliveryTime { get; set; }
        /// <summary>
        /// Each row is a dictionary, so its column names are chosen at run time and are not fixed
        /// by a type.
        /// </summary>
        public List<Dictionary<string, object>> Rows { get; set; }
    }
}
