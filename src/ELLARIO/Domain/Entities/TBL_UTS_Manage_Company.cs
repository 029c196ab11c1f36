/*
 * Company row of the management database; [Key] is needed because EF's key convention would look
 * for Id or TBL_UTS_Manage_CompanyId.
 */
using System.ComponentModel.DataAnnotations;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库：公司
    /// </summary>
    public class TBL_UTS_Manage_Company
    {
        [Key]
        public int CompanyID { get; set; }
    }
}
