/*
 * Plain holder pairing an ID with a CofinStr string; it has no behaviour.
 */
namespace ELLARIO.Domain.Application
{
    /// <summary>
    /// 数据库连接字符串
    /// </summary>
    public class DBCofinStrModel
    {
        public int ID { get; set; }
        public string CofinStr { get; set; }
    }
}
