/*
 * Search-key row in the management database that holds only its ID key.
 */
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：搜索关键词
    /// </summary>
    public class TBL_UTS_Manage_SearchKey
    {
        [Key]
        public int ID { get; set; }
    }
}
