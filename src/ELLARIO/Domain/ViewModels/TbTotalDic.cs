/*
 * Per-station running totals of planned and actual counts.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 站位累计
    /// </summary>
    public class TbTotalDic
    {
        public int PlanTotal { get; set; }
        public int ActualTotal { get; set; }
    }
}
