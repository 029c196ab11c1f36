/*
 * Test-log query by ProjectID with two free strings, KeyWhere and KeyWord.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 测试记录查询请求
    /// </summary>
    public class RequestTestLogSearch
    {
        public int ProjectID { get; set; }
        public string KeyWhere { get; set; }
        public string KeyWord { get; set; }
    }
}
