/*
 * Holds a CompanyID and a CustomerAbbr text; it carries no logic.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 客户
    /// </summary>
    public class TBL_Customer
    {
        public int CompanyID { get; set; }
        public string CustomerAbbr { get; set; }
    }
}
