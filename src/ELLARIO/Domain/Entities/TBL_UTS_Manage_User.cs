/*
 * User row in the management database, keyed by UserID, with validity and admin flags;
 * [Serializable] lets serializers that require the attribute, such as BinaryFormatter, write the
 * whole object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：用户
    /// </summary>
    [Serializable]
    public class TBL_UTS_Manage_User
    {
        [Key]
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsValid { get; set; }
        public bool IsAdmin { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
