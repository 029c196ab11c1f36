/*
 * Database-list row of the management database, mapped through Uts_ManageEntities.
 */
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：客户数据库
    /// </summary>
    public class TBL_UTS_Manage_DBList
    {
        /// <summary>
        /// EF's naming convention would not take DatabaseID as the key, hence [Key]; the name, user
        /// and password are plain string columns.
        /// </summary>
        [Key]
        public int DatabaseID { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabasePassword { get; set; }
    }
}
