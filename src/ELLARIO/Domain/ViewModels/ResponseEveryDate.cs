/*
 * Result page in which TotalCount is set on its own, so it need not equal DataList.Count.
 */
using System.Collections.Generic;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 按日期查询测试记录结果
    /// </summary>
    public class ResponseEveryDate
    {
        public List<DataQuerySearch> DataList { get; set; }
        public int TotalCount { get; set; }
    }
}
