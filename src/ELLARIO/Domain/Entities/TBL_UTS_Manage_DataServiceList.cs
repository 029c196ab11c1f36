/*
 * Data-service row in the management database, keyed by ID, with ServiceID as a separate column.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：设备服务
    /// </summary>
    public class TBL_UTS_Manage_DataServiceList
    {
        [Key]
        public int ID { get; set; }
        public int ServiceID { get; set; }
        /// <summary>
        /// Both times are nullable, so null means no time has been stored yet.
        /// </summary>
        public DateTime? ServiceLastActiveDateTime { get; set; }
        public DateTime? ServiceOnlineDateTime { get; set; }
    }
}
