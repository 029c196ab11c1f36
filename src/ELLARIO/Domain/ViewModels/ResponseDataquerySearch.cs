/*
 * Test-log query result; DataQuerySearchList is null until it is assigned, not an empty list.
 */
using System.Collections.Generic;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 测试记录查询结果
    /// </summary>
    public class ResponseDataquerySearch
    {
        public string ProductNumbers { get; set; }
        public List<DataQuerySearch> DataQuerySearchList { get; set; }
    }
}
