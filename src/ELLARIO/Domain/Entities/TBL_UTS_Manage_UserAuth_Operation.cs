/*
 * Each row pairs a UserID with a DatabaseID to grant that user one database.
 */
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：用户可操作的数据库
    /// </summary>
    public class TBL_UTS_Manage_UserAuth_Operation
    {
        [Key]
        public int ID { get; set; }
        public int UserID { get; set; }
        public int DatabaseID { get; set; }
        /// <summary>
        /// DatabaseName is a column of its own here and is not read from TBL_UTS_Manage_DBList.
        /// </summary>
        public string DatabaseName { get; set; }
    }
}
